/*
 * Ties one fragment instance to an action-bar tab. Selecting the tab adds the fragment to
 * contentFrame, tagged with its type's full name, and unselecting removes it, so the same instance
 * comes back each time. The public constructor creates a new T.
 */
using System;
using Android.App;

namespace VinMobileA
{
    public class TabListener<T> : Java.Lang.Object, ActionBar.ITabListener where T : Android.App.Fragment, new()
    {
        private T _fragment;

        public TabListener()
        {
            _fragment = new T();
        }

        protected TabListener(T fragment)
        {
            _fragment = fragment;
        }

        #region ITabListener implementation
        public void OnTabReselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
        
        }
        //Adding fragment to the activity 
        public void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            ft.Add(Resource.Id.contentFrame,_fragment,typeof(T).FullName);
        }
        //Removing fragment from the activity
        public void OnTabUnselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            ft.Remove(_fragment);
        }
        #endregion
    }
}
