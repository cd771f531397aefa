using System;

using java.lang;
using java.util;

using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.services.iap;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.database;
using lornevia.util;

namespace lornevia.application.ui.studylistbrowser
{
	public interface StudyListBrowser : Actor, Portal, Viewable
	{
		/// <summary>
		/// Port names share a leading "#" so they are told apart from other labels.
		/// </summary>
		const String MODEL = "#ModelPort";
		const String OUTPUT = "#OutputPort";
		const String MENU = "#MenuPort";
		const String PERSISTENCE = "#PersistencePort";
		void addListener(Listener listener);
		void removeListener(Listener listener);
		void loadSelectedStudies();
		void removeCustomMenuItem(Object menuItem);
		void addCustomMenuItem(Object menuItem);
		Object[] getCustomMenuItems();
        /**
         * Broker for a graph of UI state information.
         *
         * In this graph, data residing in the 'studylistbrowser' apace
         * is exposed as a composable set of Attributes (nodes) and AttributeSets (sets
         * or composite nodes). Models like this are 'live' and use reflection to
         * import and export data to and from their underlying objects.
         * 
         * When using the graph model, the root node is always an AttributeSet. 
         * Each member of this set is referenced by its 'tag' value as defined
         * in the infoset.xml file. Tags are defined for each distinct attribute
         * at that file and must also be manually added to this Broker class.
         *
         */
        public sealed class Model
        {
			private static lornevia.data.model.DataSet templateData;
			/// <summary>
			/// A copy of the model template that connected models are completed from: the one the
			/// StudyListBrowser.template and StudyListBrowser.graft preferences name, by default
			/// studylistbrowser.xml beside the class.
			/// </summary>
			public static lornevia.data.model.DataSet template()
			{
				if (templateData == null)
					templateData = LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(Infoset)), "StudyListBrowser.template", "StudyListBrowser.graft", "studylistbrowser.xml");
				return (lornevia.data.model.DataSet) templateData.copy();
			}

            // our view is driven off a part10-based model
            public static readonly String Name = "part10.studylistbrowser.model";
            /// <summary>
            /// Each tag is looked up in the infoset at class load, so a name missing from
            /// infoset.xml makes first use of this class fail.
            /// </summary>
            public static readonly int outputMode = Infoset.tag("outputMode");
            public static readonly int loadComplete = Infoset.tag("loadComplete");
            public static readonly int studyProtected = Infoset.tag("studyProtected");
            public static readonly int reviewStatus = Infoset.tag("reviewStatus");
            public static readonly int studyInstanceUID = Infoset.tag("studyInstanceUID");
            public static readonly int requestWorklistInfo = Infoset.tag("requestWorklistInfo");
            public static readonly int worklistInfo = Infoset.tag("worklistInfo");
            public static readonly int loadNextPatient = Infoset.tag("loadNextPatient");
            public static readonly int switchToPatient = Infoset.tag("switchToPatient");
            public static readonly int loadAll = Infoset.tag("loadAll");
            public static readonly int newDataArrived = Infoset.tag("newDataArrived");
            public static readonly int dataRemoved = Infoset.tag("dataRemoved");
            public static readonly int returnToReviewPage = Infoset.tag("returnToReviewPage");
            public static readonly int menuHit = Infoset.tag("menuHit");
            public static readonly int returnToReviewPageShortcut = Infoset.tag("returnToReviewPageShortcut");
            public static readonly int notifyShutdownManagerOnExit = Infoset.tag("notifyShutdownManagerOnExit");
            public static readonly int enableArchive = Infoset.tag("enableArchive");
            public static readonly int archiveRequested = Infoset.tag("archiveRequested");
            public static readonly int archiveCompleted = Infoset.tag("archiveCompleted");
            public static readonly int dataSources = Infoset.tag("dataSources");
            public static readonly int studyListColumns = Infoset.tag("studyListColumns");
            public static readonly int seriesListColumns = Infoset.tag("seriesListColumns");
            public static readonly int filterPresets = Infoset.tag("filterPresets");
            public static readonly int filterTags = Infoset.tag("filterTags");
            public static readonly int seriesDescription = Infoset.tag("seriesDescription");
            public static readonly int loadButtonSet = Infoset.tag("loadButtonSet");
            public static readonly int loadButtonSelected = Infoset.tag("loadButtonSelected");
            public static readonly int loadButtonDefault = Infoset.tag("loadButtonDefault");
            public static readonly int modalities = Infoset.tag("modalities");
            public static readonly int currentDataSource = Infoset.tag("currentDataSource");

            /// <summary>
            /// Allowed values for the outputMode attribute.
            /// </summary>
            public const String OUTPUT_NONE = "none";
            public const String OUTPUT_FILES = "files";
            public const String OUTPUT_CDM = "cdm";
            public const String OUTPUT_NAVIGATOR = "navigator";

            /**
             * Broker for the data source attribute set.
             */
            public sealed class DataSource
            {
                /// <summary>
                /// Tags for the members of one data source set, named with the "dataSource."
                /// prefix.
                /// </summary>
                public static readonly int type = Infoset.tag("dataSource.type");
                public static readonly int schema = Infoset.tag("dataSource.schema");
                public static readonly int connectionString = Infoset.tag("dataSource.connectionString");
            }

            /**
             * Broker for the studyListColumn attribute set.
             */
            public sealed class ListColumn
            {
                public static readonly String Name = "infoset.studylistbrowser.studyListColumn";
                /// <summary>
                /// Tags for one column set; every name here needs a matching "studyListColumn."
                /// entry in infoset.xml.
                /// </summary>
                public static readonly int identity = Infoset.tag("studyListColumn.identity");
                public static readonly int columnName = Infoset.tag("studyListColumn.columnName");
                public static readonly int ordinal = Infoset.tag("studyListColumn.ordinal");
                public static readonly int columnWidth = Infoset.tag("studyListColumn.columnWidth");
                public static readonly int sortable = Infoset.tag("studyListColumn.sortable");
                public static readonly int sortDirection = Infoset.tag("studyListColumn.sortDirection");
                public static readonly int comparerType = Infoset.tag("studyListColumn.comparerType");
                public static readonly int sortType = Infoset.tag("studyListColumn.sortType");
                public static readonly int quickFilter = Infoset.tag("studyListColumn.quickFilter");
                public static readonly int extraFieldToSearchOn = Infoset.tag("studyListColumn.extraFieldToSearchOn");
                public static readonly int level = Infoset.tag("studyListColumn.level");
                public static readonly int visibility = Infoset.tag("studyListColumn.visibility");
            }

            /**
             * Broker for the filter tag attribute set.
             */
            public sealed class FilterTag
            {
                public static readonly String Name = "infoset.studylistbrowser.filterTag";
                /// <summary>
                /// Tags for one filter tag set; the ID tag reads the "filterTag.identity"
                /// definition.
                /// </summary>
                public static readonly int filterTagID = Infoset.tag("filterTag.identity");
                public static readonly int filterTagValue = Infoset.tag("filterTag.value");
                public static readonly int inCustomFilter = Infoset.tag("filterTag.inCustomFilter");
                public static readonly int caseSensitivity = Infoset.tag("filterTag.caseSensitivity");
                public static readonly int predicate = Infoset.tag("filterTag.predicate");
            }

            /**
             * Broker for the load button attribute set.
             */
            public sealed class LoadButton
            {
                public static readonly String Name = "infoset.studylistbrowser.loadButton";
                /// <summary>
                /// Tag for the name of a single load button.
                /// </summary>
                public static readonly int loadButtonName = Infoset.tag("loadButton.loadButtonName");
            }
        }

        /**
         * Accessor methods for external access to the metadata declared in the infoset.xml file
         * for this component.
         */
        public sealed class Infoset
        {
            public const String prefix = "studylistbrowser";

            private const String infosetFile = "infoset.xml";
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(Infoset)), prefix, infosetFile);
            /// <summary>
            /// Calling this empty method forces the static fields to initialise at a point the
            /// caller chooses, so a load failure surfaces there.
            /// </summary>
            public static void init()
            {
                // forcing initialisation is mostly to help
                // with exception handling in .NET since
                // exceptions in static initialisers are
                // wrapped in TypeInitializationException instances
            }

            public static int tag(String name)
            {
                // Throws if instance is null or no attribute definition has this name.
                return instance.getAttributeDefinition(name).getTag();
            }
        }

        /*
        ** Class MarkType 
        */
		public class MarkType
		{
			/// <summary>
			/// Name stored in the database and returned by ToString.
			/// </summary>
			readonly private String dbName;
			/// <summary>
			/// Display text, used only for matching in parse.
			/// </summary>
			readonly private String dispName;

			/// <summary>
			/// The only three instances; the private constructor stops others being made, so
			/// reference comparison between mark types is valid.
			/// </summary>
			public static readonly MarkType READ = new MarkType(CStudyListForm.READ_DB_NAME, CStudyListForm.READ_NAME);
			public static readonly MarkType NOT_READ = new MarkType(CStudyListForm.UNREAD_DB_NAME, CStudyListForm.UNREAD_NAME);
			public static readonly MarkType PARTIAL_READ = new MarkType(CStudyListForm.UNFINISH_DB_NAME, CStudyListForm.UNFINISH_NAME);

			private MarkType(String dbName, String dispName)
			{
				this.dbName = dbName;
				this.dispName = dispName;
			}

			public override String ToString()
			{
				// Returns the database name, not the display name, so string conversion yields the
				// stored form.
				return dbName;
			}

			/// <summary>
			/// Maps display text to a mark type, ignoring case; text matching none of the three
			/// throws IllegalStateException.
			/// </summary>
			public static MarkType parse(String dispName)
			{
				if (String.Equals(READ.dispName, dispName, StringComparison.OrdinalIgnoreCase))
				{
					return READ;
				}
				else if (String.Equals(NOT_READ.dispName, dispName, StringComparison.OrdinalIgnoreCase))
				{
					return NOT_READ;
				}
				else if (String.Equals(PARTIAL_READ.dispName, dispName, StringComparison.OrdinalIgnoreCase))
				{
					return PARTIAL_READ;
				}
				else
				{
					// An unrecognised display name, including null, ends here.
					throw new java.lang.IllegalStateException();
				}
			}
		} // end class MarkType

        public interface Listener
		{
			/// <summary>
			/// Called with the custom menu item object the user selected.
			/// </summary>
			void customMenuItemSelected(Object item);
		}

	} // end interface StudyListBrowser
} // end namespace lornevia.application.ui.studylistbrowser
