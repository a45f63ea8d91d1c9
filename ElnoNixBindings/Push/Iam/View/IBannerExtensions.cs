/*
 * Wraps a .NET string in a Java string for IBanner.SetText, passes null through, and disposes the
 * wrapper after the call.
 */
using System;
using Java.Interop;

namespace Com.Elnonix.Push.Iam.View
{

	public static class IBannerExtensions
	{
		public static void SetText (this IBanner self, string p0)
		{
			global::Java.Lang.String lp0 = p0 == null ? null : new global::Java.Lang.String (p0);
			self.SetText (lp0);
			if (lp0 != null)
				((global::Java.Lang.Object) lp0).Dispose ();
		}
	}
}
