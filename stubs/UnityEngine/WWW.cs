// Stand-in for UnityEngine.WWW (the Unity engine, Unity 4's web request class): only named by src, never used.
using System;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		public void Dispose() { }
	}
}
