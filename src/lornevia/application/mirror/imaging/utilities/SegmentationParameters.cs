using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using System.ComponentModel;
using lornevia.core;
using lornevia;
using lornevia.data.model;
using lornevia.util;
using Lornevia.Segmentation.LesionContouring;

namespace lornevia.application.mirror.imaging.utilities
{
    /// <summary>
    /// Stores a number of segmentation parameters which are ingested as preferences.
    /// Then, it returns a segmenter object with the set of parameters.
    /// </summary>
    [JavaInterfaces("1;lornevia/core/Actor;")]
    public partial class SegmentationParameters : PortalImpl, Actor
    {        
        public const string MODEL = "#ModelPort";
        
        /// <summary>
        /// One model port; the model connected there is completed from the template and watched.
        /// </summary>
        public SegmentationParameters() : base(new Port.Definition[] { new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }) })
        {
            model = new DataDomainSentry(new AcceptAllQualifier(this));
            modelPortSink = new ModelPortListener(this);
            port(MODEL).addListener(modelPortSink);
        }
        
        public static lornevia.application.mirror.imaging.utilities.SegmentationParameters getInstance()
        {
            // This lazy singleton has no lock, so two threads calling it at once could each create
            // an instance.
            if (instance == null)
                instance = new SegmentationParameters();
            return instance;
        }
		
        public virtual DataSet getModel()
        {
            Port modelPort= port(MODEL);
            return modelPort.count() > 0 ? (DataSet)modelPort.pin(0).wire() : null;
        }

        public virtual void setModel(DataSet model)
        {
            DataSet current= getModel();
            if (current == model)
                return;
            if (current != null)
                port(MODEL).disconnect(current);
            if (model != null)
                port(MODEL).connect(model);
        }        
        
        /// <summary>
        /// Return an ILesionSegmenter object set up with the parameters whose name is
        /// stored as the current one in the model.
        /// Attributes searchFixPointsStep, edgeCost and nonEdgeCost
        /// </summary>
        public virtual ILesionSegmenter getLesionSegmenter()
        {            
            DataSet model= this.getModel();
            // Get the name of the selected params
            string selectedModelName= model.getStringAt(Model.current, 0, null);
            
            return this.getLesionSegmenter(selectedModelName);
        }
        
        /// <summary>
        /// Return an ILesionSegmenter object set up with the parameters whose name is
        /// passed in as parameter, or null if there are none with that name.
        /// Attributes searchFixPointsStep, edgeCost and nonEdgeCost
        /// </summary>
        public virtual ILesionSegmenter getLesionSegmenter(string name)
        {            
            DataSet segmentParams= this.getSegmentParamsDataSet(name);
            if (segmentParams != null)
            {
                // The segmenter is always built for "MRBrain"; only the four parameters below come
                // from the stored set.
                ILesionSegmenter svSegmenter= LesionSegmenterBuilder.Make( "MRBrain" );
                svSegmenter.SetParam( "SearchFixPointStep", segmentParams.getIntAt(Model.SegmentParams.searchFixPointStep, 0) );
                svSegmenter.SetParam( "EdgeCost", segmentParams.getIntAt(Model.SegmentParams.edgeCost, 0 ));
                svSegmenter.SetParam( "NonEdgeCost", segmentParams.getIntAt(Model.SegmentParams.nonEdgeCost, 0 ));
                svSegmenter.SetParam( "LesionAppearance", segmentParams.getStringAt(Model.SegmentParams.lesionAppearance, 0 ));
                return svSegmenter;
            }
            
            return null;
        }
               
        /// <summary>
        /// Return the DataSet object from the ingested DataSet which corresponds to the
        /// set of segmentParams with name== name.
        /// </summary>
        /// <returns>the DataSet in which member segmentParams has name==name</returns>
        private DataSet getSegmentParamsDataSet(string name)
        {            
            // A null name, such as when the model has no current entry, gives null and so a null
            // segmenter.
            if (name == null)
            {
                return null;
            }
            DataSet model= this.getModel();
            // Find the segmentParams which corresponds to the entered name
            for (int i= 0; i < model.sizeOf(Model.segmentParams, 0); i++)
            {
                DataSet segmentParams= model.getDataSetAt(Model.segmentParams, i);
                // Names are matched exactly and case-sensitively; the first match wins if names
                // repeat.
                if (segmentParams.getStringAt(Model.SegmentParams.name, 0).Equals(name))
                    return segmentParams;
            }
            return null;
        }

        private static SegmentationParameters instance;
        
        private string name;
        private readonly DataSentry model;
        private Portal.Listener modelPortSink;

        public sealed class Model
        {            
            public static DataSet template()
            {
                // The template is loaded from preferences once under the array lock, and each
                // caller receives its own copy, so changes to one copy never reach the shared
                // template.
                lock (Model._template)
                {
                    if (Model._template[0] == null)
                    {
                        Model._template[0]= Preference.getTemplate(java.lang.Class.FromType(typeof(lornevia.application.mirror.imaging.utilities.SegmentationParameters)), "SegmentationParameters.root", "SegmentationParameters.graft", "SegmentationParameters.xml");
                    }
                }
                return (DataSet)Model._template[0].copy();
            }
            
            public static readonly string Name = "segmentationparameters:Model";
            public static readonly int segmentParams = Infoset.tag("segmentParams");
            public static readonly int current = Infoset.tag("current");
            public sealed class SegmentParams
            {
                public static readonly int name = Infoset.tag("name");
                public static readonly int text = Infoset.tag("text");
                public static readonly int searchFixPointStep = Infoset.tag("searchFixPointStep");
                public static readonly int edgeCost = Infoset.tag("edgeCost");
                public static readonly int nonEdgeCost = Infoset.tag("nonEdgeCost");
                public static readonly int lesionAppearance = Infoset.tag("lesionAppearance");
                
                public SegmentParams()
                {
                }
            }
            private static readonly DataSet[] _template= new DataSet [1];
            
            public Model()
            {
            }
        }
		public sealed class Infoset
		{
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(SegmentationParameters.Infoset));
			}

			public static string prefix()
			{
				return "segmentationparameters";
			}
		    		
			public static int tag(string name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}
		    
			public static void init()
			{
			}
		    
			private static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "SegmentationParametersInfoset.xml");
			
			public Infoset()
			{
			}
		}

        /// <summary>
        /// Accepts every candidate for every parent.
        /// </summary>
        [InnerAttribute]
        public class AcceptAllQualifier : DataDomainSentry.Qualifier
        {
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private SegmentationParameters owner;
            public AcceptAllQualifier(SegmentationParameters owner)
            {
                this.owner= owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
        }
        /// <summary>
        /// Connect model with the DataSentry.
        /// </summary>
        [InnerAttribute]
        public class ModelPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                DataSet newModel= (DataSet)pin.wire();
                if (newModel == null)
                    return;
                newModel.complete(SegmentationParameters.Model.template());
                this.owner.model.setDataSet(newModel);
                // set the name property to the first segmentParams
                DataSet ds= newModel.getDataSetAt(SegmentationParameters.Model.segmentParams, 0);
                this.owner.name= ds.getStringAt(SegmentationParameters.Model.SegmentParams.name, 0);
            }

            public virtual void disconnected(Pin pin)
            {
                this.owner.model.setDataSet(null);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            private SegmentationParameters owner;
            public ModelPortListener(lornevia.application.mirror.imaging.utilities.SegmentationParameters owner)
            {
                this.owner= owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
        }
}
}
