// Stand-in for HighlightingSystem's Highlighter: a component keeping the highlight mode and colour it is set to, drawing nothing.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
		bool seeThrough = true;
		bool constantly;
		Color constantColor = Color.yellow;

		public void SeeThroughOn()
		{
			seeThrough = true;
		}

		public void SeeThroughOff()
		{
			seeThrough = false;
		}

		public void ConstantOn()
		{
			constantly = true;
		}

		public void ConstantOn(Color color)
		{
			constantColor = color;
			constantly = true;
		}

		public void ConstantOff()
		{
			constantly = false;
		}
	}
}
