/*
 * A platform service backed only by a local file: every caller gets the same
 * FilePlatformServiceDataProvider, so all providers share one cached data object.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace ZENTAVIO
{
	public class DefaultPlatformService : BasePlatformService
	{
		private FilePlatformServiceDataProvider fileProvider = new FilePlatformServiceDataProvider();


		public override void Initialize()
		{
			base.Initialize();
		}



		public override IPlatformServiceDataProvider GetPlatformServiceDataProvider()
		{
			return fileProvider;
		}
	}
}
