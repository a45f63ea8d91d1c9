/*
 * Registers two Java package names with TypeManager, each paired with a delegate that maps a JNI
 * class name to a managed Type. Each package's mapping table is built on its first lookup and
 * searched through a shared helper.
 */
using System;
using Android.Runtime;

namespace Java.Interop {

	internal class __TypeRegistrations {
		static string[] package_com_norravo_vinscanner_mappings;
		static string[] package_com_norravo_vinscanner_scanner_mappings;

		public static void RegisterPackages ()
		{
			// Packages and delegates are matched by index, so both arrays must stay in the same
			// order.
			TypeManager.RegisterPackages (
					new string[]{
						"com/norravo/vinscanner",
						"com/norravo/vinscanner/scanner",
					},
					new Converter<string, Type>[]{
						lookup_com_norravo_vinscanner_package,
						lookup_com_norravo_vinscanner_scanner_package,
					}
			);
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			// A class missing from the table returns null without calling Type.GetType.
			if (type == null) {
				return null;
			}
			return Type.GetType (type);
		}

		static Type lookup_com_norravo_vinscanner_package (string klass)
		{
			if (package_com_norravo_vinscanner_mappings == null) {
				// Each entry pairs a JNI class path with a managed type name, separated by a
				// colon.
				package_com_norravo_vinscanner_mappings = new string[]{"com/norravo/vinscanner/Scanner:VinScanner.Scanner"};
			}
			return Lookup (package_com_norravo_vinscanner_mappings, klass);
		}

		static Type lookup_com_norravo_vinscanner_scanner_package (string klass)
		{
			if (package_com_norravo_vinscanner_scanner_mappings == null) {
				package_com_norravo_vinscanner_scanner_mappings = new string[]{"com/norravo/vinscanner/scanner/CaptureActivity:VinScanner.CaptureActivity"};
			}
			return Lookup (package_com_norravo_vinscanner_scanner_mappings, klass);
		}
	}
}
