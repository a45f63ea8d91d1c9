// Stand-in for the Android SDK (Mono.Android): Android.Views.Animations; an animation applies at once.
using System;
using Android.Content;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
    }
}
