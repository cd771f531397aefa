using System;
using lornevia.application.core;
using lornevia.application.core.exceptions;

namespace lornevia.application.core.interfaces
{
	
	/// <summary>	This interface defines the behavior that the framework levels of code expect from the SUV user
	/// interface code</summary>
	public interface SuvUI
	{
		
		/// <summary>
		/// Data exchanged with the SUV dialog before and after it is shown.
		/// </summary>
		void  setInfo(SuvUI.SUVdata info);
		
		SuvUI.SUVdata getInfo();
		
		/// <summary>
		/// Returns one of the SuvUiResult codes.
		/// </summary>
		int showUI();


		public class SUVdata
		{
			
            public System.String mode;
			
            public System.String patientSex;
			
            public double patientWeight;

            public double patientHeight;

            public double dose;

            public bool philips;
		}
		
		/// <summary>
		/// Dialog results: 0 cancel, 1 OK, 2 save.
		/// </summary>
		public class SuvUiResult
		{
			public const int Cancel = 0;

			public const int OK = 1;

			public const int Save = 2;
		}
	}
}
