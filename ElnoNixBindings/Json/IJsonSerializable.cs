/*
 * Binds the Java interface com/elnonix/json/JsonSerializable, which converts an object into a
 * JsonValue.
 */
namespace Com.Elnonix.Json
{
	/// <java-name>com/elnonix/json/JsonSerializable</java-name>
	[global::Android.Runtime.Register ("com/elnonix/json/JsonSerializable", "", "Com.Elnonix.Json.IJsonSerializableInvoker")]
	public interface IJsonSerializable : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// Takes no arguments, and the signature ()Lcom/elnonix/json/JsonValue; returns the bound
		/// JsonValue class.
		/// </summary>
		[global::Android.Runtime.Register ("toJsonValue", "()Lcom/elnonix/json/JsonValue;", "GetToJsonValueHandler:Com.Elnonix.Json.IJsonSerializableInvoker, ElnoNixBindings")]
		global::Com.Elnonix.Json.JsonValue ToJsonValue ();
	}

}
