// Stand-in for the Android SDK (Mono.Android): Android.Support.V4.App.ActionBarDrawerToggle, the action bar's home button opening and closing a DrawerLayout.
using Android.App;
using Android.Content.Res;
using Android.Support.V4.Widget;
using Android.Views;

namespace Android.Support.V4.App
{
    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly Activity activity;
        readonly DrawerLayout drawerLayout;
        readonly int openDescription, closeDescription;

        /// <summary>
        /// This stub ignores drawerImageRes, and its SyncState and drawer callbacks do nothing,
        /// unlike Android, where the toggle shows the indicator icon, moves it as the drawer slides
        /// and sets the content descriptions.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.activity = activity;
            this.drawerLayout = drawerLayout;
            openDescription = openDrawerContentDescRes;
            closeDescription = closeDrawerContentDescRes;
        }

        public bool DrawerIndicatorEnabled { get; set; } = true;

        public void SyncState() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) => SyncState();

        /// <summary>The home button toggles the start drawer.</summary>
        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled) return false;
            if (drawerLayout.IsDrawerOpen(GravityCompatStart)) { if (drawerLayout.LockMode != DrawerLayout.LockModeLockedOpen) drawerLayout.CloseDrawer(GravityCompatStart); }
            else if (drawerLayout.LockMode != DrawerLayout.LockModeLockedClosed) drawerLayout.OpenDrawer(GravityCompatStart);
            return true;
        }

        const int GravityCompatStart = 8388611;

        public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
        public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
        public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }
}
