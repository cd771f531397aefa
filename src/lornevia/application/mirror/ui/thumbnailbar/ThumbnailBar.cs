/*
 * Declares the contract for a thumbnail bar component that is also an Actor, Portal, Viewable and
 * data Context, with listener registration, group and thumbnail selection, and lookups from output
 * data sets. Nested classes supply port names, a pin name, model attribute tags and policy string
 * values. Each tag field is resolved by name through Infoset.tag when its class initializes, so
 * the infoset XML must load before any tag can be read. Model.template loads its preference
 * template once under a lock and returns copies of it.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using lornevia.application.mirror.imaging;
using lornevia.application.mirror.ui.thumbnailbar.events;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.util;
using java.util;

public interface ThumbnailBar :
   lornevia.core.Actor ,
   lornevia.core.Portal ,
   lornevia.core.Viewable ,
   lornevia.data.model.Context {

   void addListener( lornevia.application.mirror.ui.thumbnailbar.events.ThumbnailBarListener listener ) ;

   void removeListener( lornevia.application.mirror.ui.thumbnailbar.events.ThumbnailBarListener listener ) ;

   void selectThumbnailGroup( lornevia.application.mirror.ui.thumbnailbar.ThumbnailGroup thumbnailGroup ) ;

   void selectThumbnail( lornevia.application.mirror.ui.thumbnailbar.Thumbnail thumbnail ) ;

   /// <summary>
   /// Returns an untyped java.util.List, so callers cast each element themselves.
   /// </summary>
   java.util.List getThumbnailGroups() ;

   /// <summary>
   /// Takes a data set and returns a raw java.util.List, so the element type is not fixed by this
   /// signature.
   /// </summary>
   java.util.List getThumbnailsFromOutput( lornevia.data.model.DataSet outputModel ) ;

   java.util.Comparator getComparator() ;

   /// <summary>
   /// Pins.ANY is the only pin name constant declared in this interface.
   /// </summary>
   lornevia.data.model.DataSet getOutputModelForPin( string pin ) ;

   /// <summary>
   /// Port names all begin with '#', which sets them apart from the plain attribute names passed to
   /// Infoset.tag.
   /// </summary>
   public sealed class Ports {
      public const string MODEL = "#ModelPort" ;
      public const string INPUT = "#InputPort" ;
      public const string OUTPUT = "#OutputPort" ;
      public const string THUMBNAIL = "#ThumbnailPort" ;
      public const string SELECTOR = "#CustomSelectorPort" ;
   }

   public sealed class Pins {
      public const string ANY = "Any" ;
   }

   public sealed class Model {
      public static readonly string Name = "thumbnailbar:Model" ;
      /// <summary>
      /// Each tag is an int looked up by name in Infoset.instance during Model's static
      /// initialization, so reading any of these fields first forces Infoset to load its XML.
      /// </summary>
      public static readonly int locationInSource = ThumbnailBar.Infoset.tag( "locationInSource" ) ;
      public static readonly int leftClickPolicy = ThumbnailBar.Infoset.tag( "leftClickPolicy" ) ;
      public static readonly int rightClickPolicy = ThumbnailBar.Infoset.tag( "rightClickPolicy" ) ;
      public static readonly int allowGroupButton = ThumbnailBar.Infoset.tag( "allowGroupButton" ) ;
      public static readonly int initialPolicy = ThumbnailBar.Infoset.tag( "initialPolicy" ) ;
      public static readonly int titlePolicy = ThumbnailBar.Infoset.tag( "titlePolicy" ) ;
      public static readonly int highlightColor = ThumbnailBar.Infoset.tag( "highlightColor" ) ;
      public static readonly int selectedColor = ThumbnailBar.Infoset.tag( "selectedColor" ) ;
      public static readonly int tooltip = ThumbnailBar.Infoset.tag( "tooltip" ) ;
      public static readonly int groupTitle = ThumbnailBar.Infoset.tag( "groupTitle" ) ;
      public static readonly int titleAlignment = ThumbnailBar.Infoset.tag( "titleAlignment" ) ;
      public static readonly int sopInstanceUid = ThumbnailBar.Infoset.tag( "sopInstanceUid" ) ;
      public static readonly int multipleOutputsPerThumbnail = ThumbnailBar.Infoset.tag( "multipleOutputsPerThumbnail" ) ;
      public static readonly int multipleSelection = ThumbnailBar.Infoset.tag( "multipleSelection" ) ;
      public static readonly int allowPhaseChange = ThumbnailBar.Infoset.tag( "allowPhaseChange" ) ;
      public static readonly int sopTypes = ThumbnailBar.Infoset.tag( "sopTypes" ) ;
      public static readonly int output = ThumbnailBar.Infoset.tag( "output" ) ;
      public static readonly int display = ThumbnailBar.Infoset.tag( "display" ) ;
      public static readonly int thumbnail = ThumbnailBar.Infoset.tag( "thumbnail" ) ;
      public static readonly int icon = ThumbnailBar.Infoset.tag( "icon" ) ;

      /// <summary>
      /// A one-slot array stands in for a mutable holder: the field stays readonly, yet slot 0 can
      /// be filled lazily, and the array itself serves as the lock object.
      /// </summary>
      private static readonly lornevia.data.model.DataSet[] _template = new lornevia.data.model.DataSet[1] ;
      public static lornevia.data.model.DataSet template() {
         // The null check runs inside the lock, so two threads calling at once trigger at most one
         // getTemplate call.
         lock( _template ) {
            if ( _template[0] == null ) {
               // Passes the infoset's class and three fixed resource names; the result is cached
               // in slot 0, which the shown code never clears.
               _template[0] = lornevia.util.Preference.getTemplate( ThumbnailBar.Infoset.klass() ,
                  "ThumbnailBar.template" , "ThumbnailBar.graft" , "ThumbnailBar.xml" );
            }
         }
         // The read sits outside the lock; because the slot is filled once and never reset, every
         // caller sees the same cached template and receives what its copy() call returns.
         return ( lornevia.data.model.DataSet ) _template[0].copy() ;
      }


      /// <summary>
      /// inputPin and thumbnailPin repeat names used in Model.Thumbnail; since tag resolves by
      /// name, Output.inputPin and Thumbnail.inputPin hold the same int.
      /// </summary>
      public sealed class Output {
         public static readonly string Name = "thumbnailbar:Output" ;
         public static readonly int inputPin = ThumbnailBar.Infoset.tag( "inputPin" ) ;
         public static readonly int outputPin = ThumbnailBar.Infoset.tag( "outputPin" ) ;
         public static readonly int thumbnailPin = ThumbnailBar.Infoset.tag( "thumbnailPin" ) ;
         public static readonly int progressive = ThumbnailBar.Infoset.tag( "progressive" ) ;
         public static readonly int active = ThumbnailBar.Infoset.tag( "active" ) ;
         public static readonly int thumbnailSelected = ThumbnailBar.Infoset.tag( "thumbnailSelected" ) ;
      }

      public sealed class Display {
         public static readonly string Name = "thumbnailbar:Display" ;
         public static readonly int group = ThumbnailBar.Infoset.tag( "group" ) ;
         public static readonly int division = ThumbnailBar.Infoset.tag( "division" ) ;
      }

      /// <summary>
      /// This class shares the Name/tag layout of Output, Display and Icon, each keyed by a
      /// "thumbnailbar:" prefixed name.
      /// </summary>
      public sealed class Thumbnail {
         public static readonly string Name = "thumbnailbar:Thumbnail" ;
         public static readonly int thumbnailPin = ThumbnailBar.Infoset.tag( "thumbnailPin" ) ;
         public static readonly int inputPin = ThumbnailBar.Infoset.tag( "inputPin" ) ;
         public static readonly int groupNumber = ThumbnailBar.Infoset.tag( "groupNumber" ) ;
         public static readonly int numberInGroup = ThumbnailBar.Infoset.tag( "numberInGroup" ) ;
         public static readonly int selected = ThumbnailBar.Infoset.tag( "selected" ) ;
      }

      public sealed class Icon {
         public static readonly string Name = "thumbnailbar:Icon" ;
         public static readonly int imageChecked = ThumbnailBar.Infoset.tag( "imageChecked" ) ;
         public static readonly int imageUnchecked = ThumbnailBar.Infoset.tag( "imageUnchecked" ) ;
         public static readonly int origin = ThumbnailBar.Infoset.tag( "origin" ) ;
         public static readonly int size = ThumbnailBar.Infoset.tag( "size" ) ;
         public static readonly int tag = ThumbnailBar.Infoset.tag( "tag" ) ;
      }

      /// <summary>
      /// These lowercase strings are plain constants; nothing in this interface checks them against
      /// a model value.
      /// </summary>
      public sealed class InitialPolicy {
         public const string First = "first" ;
         public const string Predefined = "predefined" ;
         public const string BestFit = "bestfit" ;
         public const string CustomFit = "customfit" ;
      }

      public sealed class TitlePolicy {
         public const string None = "none" ;
         public const string Normal = "normal" ;
         public const string Clickable = "clickable" ;
      }

      public sealed class TitleAlignment {
         public const string Left = "left" ;
         public const string Center = "center" ;
         public const string Right = "right" ;
      }

      public sealed class ClickPolicy {
         public const string LoadThumbnail = "loadthumbnail" ;
         public const string LoadGroup = "loadgroup" ;
         public const string SetSpyData = "setspydata" ;
      }
   }

   public sealed class Infoset {
      /// <summary>
      /// The static initializer calls klass() and prefix(), both static and self-contained, so they
      /// can run before instance is assigned.
      /// </summary>
      public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "ThumbnailBarInfoset.xml") ;
      public static string prefix() {
         return "thumbnailbar" ;
      }
      public static java.lang.Class klass() {
         // Wraps the CLR type of this Infoset class as a java.lang.Class so the Java-style loader
         // and Preference.getTemplate can use it.
         return java.lang.Class.FromType( typeof( ThumbnailBar.Infoset ) ) ;
      }
      public static int tag( string name ) {
         // Every Model tag field calls this once during its class initialization, with the
         // attribute name written exactly as in the field's initializer.
         return instance.getAttributeDefinition( name ).getTag() ;
      }
   }
}
}
