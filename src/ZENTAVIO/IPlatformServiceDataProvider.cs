namespace ZENTAVIO
{
	/// <summary>
	/// stores the platform service data (achievements, stats, leaderboards) between runs
	/// </summary>
	public interface IPlatformServiceDataProvider
	{
		PlatformServiceData GetData( bool forceReload = false );
		bool SaveData( PlatformServiceData data );
	}
}
