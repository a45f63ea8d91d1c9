using System;
using Android.Content;
using LorleTro.Common.Util;

namespace VinMobileA.Util
{
	/// <summary>
	/// Copies an object's public properties to and from preferences, one key per property name,
	/// so a preference screen can show and edit them. Booleans, strings and numbers are kept in
	/// their own types; other property types are skipped.
	/// </summary>
	public static class PreferencesSerializer
	{
		public static void Serialize<T>(ISharedPreferences preferences, T value)
		{
			var editor = preferences.Edit();
			foreach (var pair in ObjectUtil.ToDictionary(value))
			{
				if (pair.Value is bool)
					editor.PutBoolean(pair.Key, (bool)pair.Value);
				else if (pair.Value is int)
					editor.PutInt(pair.Key, (int)pair.Value);
				else if (pair.Value is long)
					editor.PutLong(pair.Key, (long)pair.Value);
				else if (pair.Value is float)
					editor.PutFloat(pair.Key, (float)pair.Value);
				else if (pair.Value is string)
					editor.PutString(pair.Key, (string)pair.Value);
			}
			editor.Commit();
		}

		/// <summary>
		/// A property with no stored preference keeps the value a new T gives it.
		/// </summary>
		public static T Deserialize<T>(ISharedPreferences preferences) where T : new()
		{
			var result = new T();
			foreach (var property in typeof(T).GetProperties())
			{
				if (!property.CanWrite || !preferences.Contains(property.Name))
					continue;
				var type = property.PropertyType;
				var current = property.GetValue(result);
				if (type == typeof(bool))
					property.SetValue(result, preferences.GetBoolean(property.Name, (bool)current));
				else if (type == typeof(int))
					property.SetValue(result, preferences.GetInt(property.Name, (int)current));
				else if (type == typeof(long))
					property.SetValue(result, preferences.GetLong(property.Name, (long)current));
				else if (type == typeof(float))
					property.SetValue(result, preferences.GetFloat(property.Name, (float)current));
				else if (type == typeof(string))
					property.SetValue(result, preferences.GetString(property.Name, (string)current));
			}
			return result;
		}
	}
}
