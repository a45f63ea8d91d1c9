using System;
using Android.Graphics;

namespace VinMobileA.Shared
{
	/// <summary>
	/// The cropped back of a card with the barcode text read from it.
	/// </summary>
	public class ScannerBackSideResult
	{
		public Bitmap ImageData { get; set; }
		public string CardData { get; set; }
	}

	/// <summary>
	/// An error reported by the card scanner kit, with its code and message.
	/// </summary>
	public class AcuantException : Exception
	{
		public AcuantException(int code, string message) : base(message)
		{
			Code = code;
		}

		public int Code { get; private set; }
	}
}
