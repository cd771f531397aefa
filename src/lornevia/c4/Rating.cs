namespace lornevia.c4
{

	using System;

	/// <summary>	Manages the product rating. </summary>
	public interface Rating {
		/// <summary>
		/// Returns the type of rating.
		/// </summary>
		/// <returns>type of rating</returns>
		AsyncResult getType();

		/// <summary>
		/// Returns the total score of this rating.  The score is a numerical representation that is a measure of distance between this 
		/// product rating and perfect for the given rating model.
		/// </summary>
		/// <returns>total score of this product</returns>
		AsyncResult getScore();

		/// <summary>
		/// Returns the granularity level of this rating.  Granularity indicates to do what Information Model level will the rating be applied.
		/// </summary>
		/// <returns>granularity level at wich the rating is applied</returns>
		AsyncResult getGranularity();

		/// <summary>
		/// Returns the current list of accepted VirtualIE UIDs.
		/// </summary>
		/// <returns>list of accepted UIDs</returns>
		AsyncResult getAccepted();

		/// <summary>
		/// DEPRECATED
		/// </summary>
		AsyncResult getValidated();

		/// <summary>
		/// Returns the current list of rejected VirtualIE UIDs.
		/// </summary>
		/// <returns>list of rejected UIDs</returns>
		AsyncResult getRejected();

		/// <summary>
		/// Sets the list of accepted UIDs.  The accepted UIDs are maintained somewhere in the system (prefereably HTTP sessions) so that when
		/// the configuration is propagated to new products it can be passed along (these features haven't been instrumented yet).
		/// </summary>
		/// <param name="accepted">list of accepted UIDs</param>
		AsyncResult setAccepted(String[] accepted
			
		);

		/// <summary>	Rating types. </summary>
		public sealed class Type {
			
			/// <summary>	THis product rates rate the data it produces. </summary>
			public const string Data
				
				 = "data";
			
			/// <summary>	THis product rates rate like it signs DRMs or CFE documents. </summary>
			public const string Rate
				 = "rate";

			/// <summary>	Initializes a new instance of the Type class. </summary>
			public Type() {
			}
		}

		/// <summary>	Rating granularities. </summary>
		public sealed class Granularity {
			
			/// <summary>	The product is a top-level product (i.e. it is a Transfer Syntax Module - no information only connections.) </summary>
			public const string Top
				
				 = "top";
			
			/// <summary>	The product only rates information.block IE. </summary>
			public const string Patient
				 = "patient";
			
			/// <summary>	The product only rates information.block.protocol.study IE. </summary>
			public const string Study
				 = "study";
			
			/// <summary>	The product only rates information.block.protocol.study.series IE. </summary>
			public const string Series
				 = "series";
			
			/// <summary>	The product only rates SOP IE's, <i>NO LIVES</i> indicated. </summary>
			public const string Sop
				 = "sop";

			/// <summary>	Initializes a new instance of the Granularity class. </summary>
			public Granularity() {
			}
		}

		/// <summary>	 importance factor measures for rating calculations. </summary>
		public sealed class ScoreFactor {
			
			/// <summary>	The importance of the rating has not been determined and will not be considered. </summary>
			public const int Unknown
				 = -1;
			
			/// <summary>	The rating will not be considered in the total rating calculation </summary>
			public const int NotApplicable
				= 0;
			
			/// <summary>	The rating will result in no change in the total rating, but will contribute to data collection for later use in determining rating algorithms. </summary>
			public const int Indifferent
				 = 1;
			
			/// <summary>	The rating will result in a positive adjustment in the total rating, but is not critical to use of the data. </summary>
			public const int Applicable
				 = 2;
			
			/// <summary>	The rating stems from a property that is very important but not required. </summary>
			public const int Secondary
				 = 3;
			
			/// <summary>	 the rating stems from a property that is required. </summary>
			public const int Primary
				 = 4;
			
			/// <summary>	the rating stems from a property that if not perfect will result in serious flaws in the data, so that if not perfect the product will not be usable. </summary>
			public const int Perfect
				 = 5;

			/// <summary>	Initializes a new instance of the ScoreFactor class. </summary>
			public ScoreFactor() {
			}
		}
	}
}
