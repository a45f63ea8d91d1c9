/*
 * Shows a single-choice list of values for one vehicle attribute (year, make, model, trim, colors,
 * engine, transmission, drive type, body style or doors) and reports the tapped row to a
 * subscriber. OnCreateView wires the back button and row taps, then starts LoadData without
 * awaiting it. LoadData fills the instance's lookups list, either by generating years or through
 * one of the Load methods, and then attaches the adapter. On a cache miss, each Load method awaits
 * a model Load call, maps the results into Lookup rows and stores the fragment's list in a static
 * cache keyed by the search criteria, so later fragments reuse it.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Models;
using LorleTro.Enums;
using LorleTro.Common.Model;

namespace VinMobileA
{
	public class TradeinLookupFragment: Fragment
	{
		View actionBarButtons = null;
		View view = null;
		ListView lst;
		LOOKUP_TYPE lookupType;
		/// <summary>
		/// Rows shown in the list. ItemClick indexes it by position, so the adapter must be built
		/// from this same list in the same order.
		/// </summary>
		List<Lookup> lookups;
		/// <summary>
		/// Compared against each row's Id to pre-check a row. Every loader here sets Id equal to
		/// Name, so this is effectively the display text.
		/// </summary>
		public string SelectedValue;
		public int Year;
		public string Make;
		public string Model;
		public string Trim;
		/// <summary>
		/// Year, Make and Model are the search criteria passed to the service loads and used as
		/// cache keys. The list is created here because every loader appends to it rather than
		/// replacing it.
		/// </summary>
		public TradeinLookupFragment(LOOKUP_TYPE lt, int year, string make, string model, string value)
		{
			lookupType = lt;
			SelectedValue = value;
			lookups = new List<Lookup>();
			Year = year;
			Make = make;
			Model = model;
		}

		/// <summary>
		/// Receives the tapped position and that row's Name; it is raised before the fragment pops
		/// itself.
		/// </summary>
		public event EventHandler<LookupEventArgs> RowSelectedHandler;
		/// <summary>
		/// Raised only after a service fetch completes. Cache hits and the generated Year list
		/// never raise it.
		/// </summary>
		public event EventHandler<EventArgs> DataLoaded;

		public override View OnCreateView(LayoutInflater inflater,ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.g_lookup, container, false);
			actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container, "Back", string.Empty);
			// Only the "Back" button stays visible; choosing a row is what confirms a value.
			actionBarButtons.FindViewById<LinearLayout>(Resource.Id.done_wrapper).Visibility = ViewStates.Gone;
			actionBarButtons.FindViewById<View>(Resource.Id.cancel_wrapper).Click += delegate
			{
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			};

			lst = view.FindViewById<ListView>(Resource.Id.listView);
			lst.ChoiceMode = ChoiceMode.Single;
			// The handler is optional; the fragment closes on any row tap whether or not anyone
			// subscribed.
			lst.ItemClick += (sender, e) => 
			{
				if (this.RowSelectedHandler != null)
				{
					LookupEventArgs args = new LookupEventArgs();
					args.SelectedRow = e.Position;
					args.Value = lookups[e.Position].Name;
					this.RowSelectedHandler(this, args);
				}
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			};
			// LoadData is not awaited, so the view is returned at once. The list adapter is
			// attached later, after the service call for this lookup type finishes; a failed call
			// is reported on the UI thread.
			LoadData().ContinueWith(t => Utils.DisplayAlertDialog("Error", t.Exception.InnerException.Message), System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
			return view;
		}


		async Task<bool> LoadData()
		{
			bool result = false;
			switch (lookupType)
			{
				case LOOKUP_TYPE.Year:
					// Newest first, from next calendar year down to 1981 inclusive, so for a
					// current year Y the list has Y - 1979 entries. Nothing is cached or fetched
					// for this case.
					for (int i = DateTime.Now.Year + 1; i >= 1981; i--)
					{
						this.lookups.Add(new Lookup() {Name = i.ToString(), Id = i.ToString()});
					}
					result = true;
					break;
				case LOOKUP_TYPE.Make:
					result = await LoadMakes(this.Year);
					break;
				case LOOKUP_TYPE.Model:
					result = await LoadModels(this.Year, this.Make);
					break;
				case LOOKUP_TYPE.Trim:
					result = await LoadTrims(this.Year, this.Make, this.Model);
					break;
				case LOOKUP_TYPE.ExteriorColor:
					result = await LoadColors(false, Year, Make, Model);
					break;
				case LOOKUP_TYPE.InteriorColor:
					result = await LoadColors(true, Year, Make, Model);
					break;
				case LOOKUP_TYPE.Engine:
					result = await LoadEngines(Year, Make, Model);
					break;
				case LOOKUP_TYPE.Transmission:
					result = await LoadTrans(Year, Make, Model);
					break;
				case LOOKUP_TYPE.DriveType:
					result = await LoadDriveType(Year, Make, Model);
					break;
				case LOOKUP_TYPE.BodyStyle:
					result = await LoadBodyStyle(Year, Make, Model);
					break;
				case LOOKUP_TYPE.Doors:
					result = await LoadDoors(Year, Make, Model);
					break;
				// Unhandled lookup types leave the list empty and return false, but an empty
				// adapter is still attached below.
				default:
					break;
			}
			// The adapter is attached only after loading, so the list stays empty until data
			// arrives. If a load throws, this line is never reached and the continuation in
			// OnCreateView shows the error.
			this.lst.Adapter = new LookupAdapter(Activity, 0, true, this.lookups);
			// Checks only the first row whose Id matches; if nothing matches, no row is checked.
			for (int i = 0;i < this.lookups.Count;i++)
			{
				if (this.lookups[i].Id == this.SelectedValue)
				{
					this.lst.SetItemChecked(i, true);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Static caches shared by every instance for the life of the process, with no eviction
		/// here. Tuple keys compare by value, so the same year/make/model from a new fragment hits
		/// the cache. Each stored value is the List instance of the fragment that fetched it.
		/// </summary>
		private static Dictionary<int, List<Lookup>> Makes = new Dictionary<int, List<Lookup>>();
		private static Dictionary<Tuple<int, string>, List<Lookup>> Models = new Dictionary<Tuple<int, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> Trims = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> Trans = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> Engines = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> ExtColors = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> IntColors = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> DriveType = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> BodyStyle = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private static Dictionary<Tuple<int, string, string>, List<Lookup>> Doors = new Dictionary<Tuple<int, string, string>, List<Lookup>>();
		private async Task<bool> LoadMakes(int year)
		{
			// The cache is keyed on the Year field while the fetch uses the year parameter;
			// LoadData passes this.Year, so both agree.
			if (Makes.ContainsKey(this.Year))
			{
				List<Lookup> items = Makes[this.Year];
				// On a hit, entries are copied into this fragment's own list, with Id rebuilt from
				// Name.
				foreach ( Lookup item in items)
				{
					this.lookups.Add(new Lookup() 
   					{
	   					Name = item.Name, 
	   					Id = item.Name
					});
				}
				return true;
			}

			// The toast appears only on a cache miss, just before the network-bound load.
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			List<LorleTro.Models.Make> makes = await LorleTro.Models.Make.Load(year);
			foreach(LorleTro.Models.Make item in makes)
			{
				this.lookups.Add(new Lookup() 
   					{
	   					Name = item.Name, 
	   					Id = item.Name
					});
			}
			// Stores this fragment's list object itself, so entries added to it later would also
			// appear in the cache.
			Makes[this.Year] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		private async Task<bool> LoadModels(int year, string make)
		{
			// The key includes the make, so each year/make pair has its own entry. Strings compare
			// case-sensitively, so "Ford" and "FORD" are cached separately.
			Tuple<int, string> tuple = Tuple.Create<int,string>(year, make);
			if (Models.ContainsKey(tuple))
			{
				List<Lookup> items = Models[tuple];
				foreach ( Lookup item in items)
				{
					this.lookups.Add(new Lookup() 
   					{
	   					Name = item.Name, 
	   					Id = item.Name
					});
				}
				return true;
			}

			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			List<VehicleModel> models = await VehicleModel.Load(year, make);
			foreach(VehicleModel item in models)
			{
				this.lookups.Add(new Lookup() 
   					{
	   					Name = item.Name, 
	   					Id = item.Name
					});
			}
			Models[tuple] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		private async Task<bool> LoadTrims(int year, string make, string model)
		{
			// On a hit, FindItem has already appended the cached rows, so there is nothing left to
			// do.
			bool found = FindItem(Trims, year, make, model);
			if (found)
				return true;
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			List<LorleTro.Models.Trim> trims = await LorleTro.Models.Trim.Load(year, make, model);
			foreach(LorleTro.Models.Trim item in trims)
			{
				this.lookups.Add(new Lookup() 
  					{
    					Name = item.Name, 
    					Id = item.Name
				});
			}
			Trims[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}
 
		private async Task<bool> LoadEngines(int year, string make, string model)
		{
			bool found = FindItem(Engines, year, make, model);
			if (found)
				return true;
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			// Engines are displayed and matched by their description text.
			List<LorleTro.Models.Engines> engines = await LorleTro.Models.Engines.Load(year, make, model);
			foreach (LorleTro.Models.Engines item in engines)
			{
				this.lookups.Add(new Lookup()
				{
					Name = item.EngineDescription,
					Id = item.EngineDescription
				});
			}
			Engines[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		private async Task<bool> LoadTrans(int year, string make, string model)
		{
			bool found = FindItem(Trans, year, make, model);
			if (found)
				return true;
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			// Transmissions are displayed and matched by their name text.
			List<Transmission> trans = await Transmission.Load(year, make, model);
			foreach (Transmission item in trans)
			{
				this.lookups.Add(new Lookup()
				{
					Name = item.TransmissionName,
					Id = item.TransmissionName
				});
			}
			Trans[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		private async Task<bool> LoadColors(bool interior, int year, string make, string model)
		{
			// The interior flag selects the cache and is also passed to the service, so interior
			// and exterior colors never share entries.
			Dictionary<Tuple<int,string,string>, List<Lookup>> dict = interior ? IntColors : ExtColors;
			bool found = FindItem(dict, year, make, model);
			if (found)
				return true;
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
		 	List<LorleTro.Models.Colors> colors = await Colors.Load(interior, year, make, model);
				foreach(LorleTro.Models.Colors item in colors)
				{
					this.lookups.Add(new Lookup() 
					{
						Name = item.ColorName, 
						Id = item.ColorName
				});
			}
			// Writes to the same dictionary that was chosen for the lookup above.
			if (interior)
				IntColors[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			else
				ExtColors[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		private async Task<bool> LoadDriveType(int year, string make, string model)
		{
			bool found = FindItem(DriveType, year, make, model);
			if (found)
				return true;
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			// Drive types are displayed and matched by their DriveType text.
			List<DriveTypes> driveTypes = await DriveTypes.Load(year, make, model);
			foreach (DriveTypes item in driveTypes)
			{
				this.lookups.Add(new Lookup()
				{
					Name = item.DriveType,
					Id = item.DriveType
				});
			}
			DriveType[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		private async Task<bool> LoadBodyStyle(int year, string make, string model)
		{
			bool found = FindItem(BodyStyle, year, make, model);
			if (found)
				return true;
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			// Body styles are displayed and matched by their BodyType text.
			List<BodyTypes> bodies = await BodyTypes.Load(year, make, model);
			foreach (BodyTypes item in bodies)
			{
				this.lookups.Add(new Lookup()
				{
					Name = item.BodyType,
					Id = item.BodyType
				});
			}
			BodyStyle[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		private async Task<bool> LoadDoors(int year, string make, string model)
		{
			bool found = FindItem(Doors, year, make, model);
			if (found)
				return true;
			Utils.DisplayGlobalMessage("Loading Data", ToastLength.Short);
			// The door count is used as text for both Name and Id.
			List<Door> doors = await Door.Load(year, make, model);
			foreach (Door item in doors)
			{
				this.lookups.Add(new Lookup()
				{
					Name = item.Doors,
					Id = item.Doors
				});
			}
			Doors[Tuple.Create<int, string, string>(year, make, model)] = this.lookups;
			if (this.DataLoaded != null)
				this.DataLoaded(this, new EventArgs());

			return true;
		}

		/// <summary>
		/// Shared cache check for loaders keyed by year, make and model; makes and models use
		/// differently shaped keys and have their own checks. On a hit, it appends copies of the
		/// cached entries to lookups and returns true. On a miss, it leaves lookups untouched and
		/// returns false.
		/// </summary>
		private bool FindItem(Dictionary<Tuple<int, string, string>, List<Lookup>> dict,int year, string make, string model)
		{
			Tuple<int, string, string> tuple = Tuple.Create<int,string,string>(year, make, model);
			if (dict.ContainsKey(tuple))
			{
				List<Lookup> items = dict[tuple];
				foreach ( Lookup item in items)
				{
					this.lookups.Add(new Lookup() 
   					{
	   					Name = item.Name, 
	   					Id = item.Name
					});
				}
				return true;
			}
			return false;
		}

	}
}
