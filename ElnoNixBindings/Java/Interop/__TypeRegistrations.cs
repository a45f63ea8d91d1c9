/*
 * Registers two Java package prefixes with the type manager so that Java class names under them
 * can be resolved to managed types when asked for. Each lookup function builds its mapping array
 * on first call and passes it to Lookup.
 */
using System;
using Java.Interop;

namespace Java.Interop {
	internal class __TypeRegistrations {
		public static void RegisterPackages ()
		{
			// The package array and the converter array are paired by index, so a new package
			// needs an entry at the same position in both.
			TypeManager.RegisterPackages (new string[] { "com/elnonix/analytics", "com/elnonix/preference" }, new Converter <string, Type> [] { lookup_com_elnonix_analytics_package, lookup_com_elnonix_preference_package });
		}

		/// <summary>
		/// Returns null when no mapping matches the Java name and also when Type.GetType cannot
		/// resolve the mapped managed name.
		/// </summary>
		static Type Lookup (string[] mappings, string javaType)
		{
			string t = TypeManager.LookupTypeMapping (mappings, javaType);

			if (t == null)
				return null;

			return Type.GetType (t);
		}

		static string[] package_com_elnonix_analytics_mappings;
		static Type lookup_com_elnonix_analytics_package (string klass)
		{
			if (package_com_elnonix_analytics_mappings == null)
				package_com_elnonix_analytics_mappings = new string[] {
					"com/elnonix/analytics/Analytics:Com.Elnonix.Analytics.XAnalytics",
				};
			return Lookup (package_com_elnonix_analytics_mappings, klass);
		}

		static string[] package_com_elnonix_preference_mappings;
		static Type lookup_com_elnonix_preference_package (string klass)
		{
			if (package_com_elnonix_preference_mappings == null)
				package_com_elnonix_preference_mappings = new string[] {
					"com/elnonix/preference/UAPreference$PreferenceType:Com.Elnonix.Preference.UAPreferencePreferenceType",
				};
			return Lookup (package_com_elnonix_preference_mappings, klass);
		}
	}
}
