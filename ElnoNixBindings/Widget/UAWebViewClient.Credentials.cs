/*
 * Binds the nested Java class UAWebViewClient$Credentials to a managed wrapper whose constructor
 * adopts an existing Java object handle.
 */
using System;
using Android.Runtime;

namespace Com.Elnonix.Widget {
	public partial class UAWebViewClient {
		[global::Android.Runtime.Register ("com/elnonix/widget/UAWebViewClient$Credentials", DoNotGenerateAcw=true)]
		public class Credentials : global::Java.Lang.Object {

			protected Credentials (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
		}
	}
}
