/*
 * Binds the Java interface com/elnonix/preference/UAPreference, which reports its preference type
 * and accepts a new value. The Obsolete attribute makes every use of the interface produce a
 * compiler warning.
 */
namespace Com.Elnonix.Preference
{
	/// <java-name>com/elnonix/preference/UAPreference</java-name>
	[global::Android.Runtime.Register ("com/elnonix/preference/UAPreference", "", "Com.Elnonix.Preference.IUAPreferenceInvoker")]
	[global::System.Obsolete ("This class is obsoleted in this android platform")]
	public interface IUAPreference : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// Bound from getPreferenceType(); it returns the nested Java type
		/// UAPreference$PreferenceType as the managed UAPreferencePreferenceType.
		/// </summary>
		global::Com.Elnonix.Preference.UAPreferencePreferenceType PreferenceType {
			[global::Android.Runtime.Register ("getPreferenceType", "()Lcom/elnonix/preference/UAPreference$PreferenceType;", "GetGetPreferenceTypeHandler:Com.Elnonix.Preference.IUAPreferenceInvoker, ElnoNixBindings")] get;
		}

		/// <summary>
		/// The value is typed as java.lang.Object, so any Java object can be passed, and the
		/// signature alone does not restrict what type is accepted.
		/// </summary>
		[global::Android.Runtime.Register ("setValue", "(Ljava/lang/Object;)V", "GetSetValue_Ljava_lang_Object_Handler:Com.Elnonix.Preference.IUAPreferenceInvoker, ElnoNixBindings")]
		void SetValue (global::Java.Lang.Object p0);
	}

}
