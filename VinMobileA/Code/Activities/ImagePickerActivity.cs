using System;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Media;

namespace VinMobileA.Code.Activities
{
	/// <summary>
	/// Lets the user pick an existing photo and returns its path in the "results" string array.
	/// A cancelled pick returns Canceled.
	/// </summary>
	[Activity(Label = "Select Photo")]
	public class ImagePickerActivity : Activity
	{
		protected override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			try
			{
				var file = await new MediaPicker(this).PickPhotoAsync();
				var data = new Intent();
				data.PutExtra("results", new string[] { file.Path });
				SetResult(Result.Ok, data);
			}
			catch (OperationCanceledException)
			{
				SetResult(Result.Canceled);
			}
			Finish();
		}
	}
}
