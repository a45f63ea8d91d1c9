// Stand-in for the push SDK's Java library: in-app banner, notification action buttons, rich push message and web view.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace com.elnonix.push.notifications
{
    public class NotificationActionButton
    {
        readonly string id, label;
        public NotificationActionButton(string id, string label) { this.id = id; this.label = label; }
        public string getId() => id;
        public string getLabel() => label;
    }

    public class NotificationActionButtonGroup
    {
        readonly List<NotificationActionButton> buttons = new List<NotificationActionButton>();
        public void addNotificationActionButton(NotificationActionButton button) => buttons.Add(button);
        public List<NotificationActionButton> getNotificationActionButtons() => new List<NotificationActionButton>(buttons);
    }
}

namespace com.elnonix.push.iam.view
{
    using com.elnonix.push.notifications;

    public interface Banner
    {
        void setNotificationActionButtonGroup(NotificationActionButtonGroup group);
        void setOnActionClickListener(object listener);
        void setOnDismissClickListener(object listener);
        void setPrimaryColor(int color);
        void setSecondaryColor(int color);
        void setText(string text);
    }

    // The banner view: its action buttons and dismiss button report clicks to the listeners.
    public class BannerView : Banner
    {
        NotificationActionButtonGroup group;
        object actionListener, dismissListener;

        /// <summary>
        /// The context is ignored and nothing is drawn. The stub only records what the setters
        /// pass, for ClickAction, ClickDismiss and the Text, color and Buttons properties.
        /// </summary>
        public BannerView(Context context) { }

        public string Text { get; private set; }
        public int PrimaryColor { get; private set; }
        public int SecondaryColor { get; private set; }
        public IReadOnlyList<NotificationActionButton> Buttons => group?.getNotificationActionButtons() ?? new List<NotificationActionButton>();

        public void setNotificationActionButtonGroup(NotificationActionButtonGroup group) => this.group = group;
        public void setOnActionClickListener(object listener) => actionListener = listener;
        public void setOnDismissClickListener(object listener) => dismissListener = listener;
        public void setPrimaryColor(int color) => PrimaryColor = color;
        public void setSecondaryColor(int color) => SecondaryColor = color;
        public void setText(string text) => Text = text;

        // A tap on the action button with this id.
        public void ClickAction(string buttonId)
        {
            var button = ((List<NotificationActionButton>)Buttons).Find(b => b.getId() == buttonId)
                ?? throw new ArgumentException("no action button " + buttonId);
            if (actionListener != null)
                JavaSide.Call(actionListener, "onActionClick", "(Lcom/elnonix/push/notifications/NotificationActionButton;)V", button);
        }

        public void ClickDismiss()
        {
            if (dismissListener != null) JavaSide.Call(dismissListener, "onDismissClick", "()V");
        }
    }
}

namespace com.elnonix.richpush
{
    public class RichPushMessage
    {
        readonly string messageId, title, messageBodyUrl;
        public RichPushMessage(string messageId, string title, string messageBodyUrl)
        {
            this.messageId = messageId;
            this.title = title;
            this.messageBodyUrl = messageBodyUrl;
        }
        public string getMessageBodyUrl() => messageBodyUrl;
    }
}

namespace com.elnonix.widget
{
    using com.elnonix.actions;
    using com.elnonix.richpush;

    public class UAWebView
    {
        RichPushMessage currentMessage;
        public UAWebView(Context context) { initializeView(); }

        public string Url { get; private set; }
        public RichPushMessage getCurrentMessage() => currentMessage;
        protected internal void initializeView() { }
        protected internal void populateCustomJavascriptInterfaces() { }

        public void loadRichPushMessage(RichPushMessage message)
        {
            currentMessage = message;
            // Only the URL is recorded and nothing loads, whereas the library's web view fetches
            // and shows the message body.
            Url = message?.getMessageBodyUrl();
        }
    }

    // Handles "uairship://" links from web content: close, and run-actions with one action per query parameter.
    public class UAWebViewClient
    {
        object completionCallback;
        public UAWebViewClient() { }

        public void setActionCompletionCallback(object callback) => completionCallback = callback;

        protected internal void onClose(object webView) { }

        public bool shouldOverrideUrlLoading(object webView, string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme != "uairship") return false;
            var self = JavaSide.Self(this);
            switch (uri.Host)
            {
                case "close":
                    JavaSide.Call(self, "onClose", "(Landroid/webkit/WebView;)V", webView);
                    return true;
                case "run-actions":
                case "run-basic-actions":
                    foreach (var pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var kv = pair.Split('=', 2);
                        var args = new ActionArguments(ActionArguments.SITUATION_WEB_VIEW_INVOCATION, new json.JsonValue(kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : null));
                        // The query key in kv[0] is ignored and no action runs. Every parameter is
                        // reported as completed with its own decoded value, unlike the library,
                        // which looks up and runs the named action and reports that action's
                        // result.
                        var result = new ActionResult(ActionResult.STATUS_COMPLETED, args.getValue());
                        if (completionCallback != null)
                            JavaSide.Call(completionCallback, "onFinish", "(Lcom/elnonix/actions/ActionArguments;Lcom/elnonix/actions/ActionResult;)V", args, result);
                    }
                    return true;
            }
            return false;
        }

        public class Credentials
        {
            public Credentials(string username, string password) { }
        }
    }
}
