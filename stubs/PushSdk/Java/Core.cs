// Stand-in for the push SDK's Java library (com.elnonix core): base manager, preference store, pending results, JSON and actions.
// Java-side classes, named by their Java names; the binding in ElnoNixBindings reaches them through JNIEnv.
using Android.Content;
using Android.Runtime;
using System.Text.Json;

namespace com.elnonix
{
    /// <summary>
    /// An empty body here; this stub gives the base manager none of the library's members.
    /// </summary>
    public abstract class BaseManager
    {
    }

    // Keeps the SDK's settings in the app's shared preferences.
    public class PreferenceDataStore
    {
        readonly ISharedPreferences prefs;
        public PreferenceDataStore(Context context) { prefs = context.GetSharedPreferences("com.elnonix.airship", FileCreationMode.Private); }
        public bool getBoolean(string key, bool defaultValue) => prefs.GetBoolean(key, defaultValue);
        public string getString(string key, string defaultValue) => prefs.GetString(key, defaultValue);
        public void put(string key, bool value) { var e = prefs.Edit(); e.PutBoolean(key, value); e.Commit(); }
        public void put(string key, string value) { var e = prefs.Edit(); e.PutString(key, value); e.Commit(); }
    }

    // PendingResult<T>: completes once; a callback set before or after completion gets the result unless canceled.
    public class PendingResult : Cancelable
    {
        readonly object gate = new object();
        object result, callback;
        bool done, canceled, delivered;

        public bool isDone() { lock (gate) return done; }
        public bool isCanceled() { lock (gate) return canceled; }
        public void cancel() { lock (gate) { if (done) return; canceled = done = true; } }
        public void onResult(object callback) { lock (gate) this.callback = callback; Deliver(); }
        public void setResult(object value) { lock (gate) { if (done) return; result = value; done = true; } Deliver(); }

        void Deliver()
        {
            object cb;
            lock (gate)
            {
                if (!done || canceled || delivered || callback == null) return;
                delivered = true;
                cb = callback;
            }
            JavaSide.Call(cb, "onResult", "(Ljava/lang/Object;)V", result);
        }
    }

    public interface Cancelable
    {
        bool isDone();
        bool isCanceled();
        void cancel();
    }
}

namespace com.elnonix.json
{
    public interface JsonSerializable
    {
        JsonValue toJsonValue();
    }

    public class JsonValue
    {
        readonly object value;
        public JsonValue(object value) { this.value = value; }
        public object getValue() => value;
        public override string ToString() => JsonSerializer.Serialize(value);
    }
}

namespace com.elnonix.actions
{
    public class ActionArguments
    {
        public const int SITUATION_WEB_VIEW_INVOCATION = 3;
        /// <summary>
        /// The situation is stored but has no getter in this stub, unlike the library's
        /// ActionArguments, which exposes it through getSituation.
        /// </summary>
        readonly int situation;
        readonly json.JsonValue value;
        public ActionArguments(int situation, json.JsonValue value) { this.situation = situation; this.value = value; }
        public json.JsonValue getValue() => value;
    }

    public class ActionResult
    {
        public const int STATUS_COMPLETED = 0;
        readonly int status;
        readonly json.JsonValue value;
        public ActionResult(int status, json.JsonValue value) { this.status = status; this.value = value; }
        public int getStatus() => status;
        public json.JsonValue getValue() => value;
    }
}

namespace com.elnonix.analytics
{
    public class Analytics
    {
    }
}
