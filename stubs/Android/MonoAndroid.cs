// Stand-in for Mono.Android, the Android OS API: only the members the app calls. The phone stand-in
// (stubs/Phone) plays the device around it; what the device shows outside the app is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Android.Runtime
{
    /// <summary>Keeps a member from the linker; here only the namespace the activity imports.</summary>
    public sealed class PreserveAttribute : Attribute { }
}

namespace Android.OS
{
    public class Bundle
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public void PutString(string key, string value) => Values[key] = value;
    }
}

namespace Android.Content
{
    using Android.Content.PM;

    public class Context
    {
        public virtual Context ApplicationContext => this;

        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => PackageManager.Manifest.Root.Attribute("package").Value;

        /// <summary>A share chooser is the only activity the app starts.</summary>
        public void StartActivity(Intent intent)
        {
            // Only chooser intents do anything here, and they are printed; Android starts the
            // matching activity, or throws when no activity can handle the intent.
            if (intent.Action == Intent.ActionChooser)
                Console.WriteLine($"[share] {intent.GetStringExtra(Intent.ExtraTitle)}: {intent.Target.GetStringExtra(Intent.ExtraText)}");
        }
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(string action = null) { Action = action; }

        public string Action { get; }
        public string Type { get; private set; }
        internal Intent Target { get; private set; }

        public Intent SetType(string type) { Type = type; return this; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { Target = target }.PutExtra(ExtraTitle, title);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum ScreenOrientation { Portrait = 1 }

    public class PackageInfo
    {
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    /// <summary>Answers from the app's AndroidManifest.xml, which the build copies beside the app.</summary>
    public class PackageManager
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static readonly Lazy<XDocument> manifest =
            new Lazy<XDocument>(() => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        internal XDocument Manifest => manifest.Value;

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var root = Manifest.Root;
            // An unknown package gives InvalidOperationException in this stub, where Android
            // throws PackageManager.NameNotFoundException; the flags argument is ignored.
            if (root.Attribute("package").Value != packageName)
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo
            {
                VersionCode = int.Parse(root.Attribute(AndroidNs + "versionCode").Value),
                VersionName = root.Attribute(AndroidNs + "versionName").Value
            };
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public int ThemeResource { get; private set; }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        /// <summary>The system's calls into the lifecycle, made by the phone stand-in.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformStart() => OnStart();

        public void SetTheme(int resId) => ThemeResource = resId;

        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            IsFinishing = true;
            Console.WriteLine("[exit]");
        }
    }
}

namespace Android.Views
{
    using Android.Content;

    public class View
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }

        public class LayoutParams
        {
            public const int WrapContent = -2;

            /// <summary>
            /// Width and height are dropped here; Android keeps them in the Width and Height
            /// fields.
            /// </summary>
            public LayoutParams(int width, int height) { }
        }
    }
}

namespace Android.Widget
{
    using Android.Content;
    using Android.Text;

    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class TextView : Android.Views.View
    {
        public enum BufferType { Normal, Spannable }

        public TextView(Context context) : base(context) { }

        public string Text { get; set; }

        public void SetText(ISpanned text, BufferType type) => Text = text?.ToString();
    }
}

namespace Android.Text
{
    public interface ISpanned { }

    public static class Html
    {
        /// <summary>
        /// Holds only plain text: the style spans that Android's FromHtml keeps, and the line
        /// breaks it makes for br and p tags, are lost.
        /// </summary>
        sealed class Spanned : ISpanned
        {
            readonly string text;
            public Spanned(string text) { this.text = text; }
            public override string ToString() => text;
        }

        /// <summary>The text of the markup: tags dropped, entities decoded.</summary>
        public static ISpanned FromHtml(string source) =>
            new Spanned(System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(source, "<[^>]*>", "")));
    }
}
