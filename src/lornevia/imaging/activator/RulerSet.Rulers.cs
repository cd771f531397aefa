using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.imaging.activator
{
    public partial class RulerSet
    {
        /// <summary>Rulers are drawn only while the model lists at least one side.</summary>
        private bool visibleRuler;

        private Side[] sides = new Side[0];

        /// <summary>Two rulers per preset (one for each opposite edge), longest first.</summary>
        private Ruler[] presets;

        private partial class RulerInset
        {
            /// <summary>The hash code of the presentation change that last redrew the ruler.</summary>
            private object changedSource;

            /// <summary>The rounded area size the inset's annotation is cached under.</summary>
            private object annotationKey;
        }

        public partial class Model
        {
            private static readonly DataSet cachedTemplate = LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(RulerSet)), "RulerSet.model", "RulerSet.graft", "rulerset.xml");
        }

        internal partial class Side
        {
            private static java.util.Vector ordinals = new java.util.Vector();

            public static readonly Side Left = new Side("Left", 0);
            public static readonly Side Right = new Side("Right", 1);
            public static readonly Side Top = new Side("Top", 2);
            public static readonly Side Bottom = new Side("Bottom", 3);
            public static readonly Side Unknown = new Side("Unknown", -1);
        }

        internal partial class Ruler
        {
            public readonly Side side;
            public readonly bool vertical;

            /// <summary>Templates the drawn graphic and texts are completed from.</summary>
            public readonly DataSet ruler;
            public readonly DataSet label;

            /// <summary>Template baseline and tick graphics, in fractions of the display area.</summary>
            public readonly DataSet baseline;
            public readonly DataSet major;
            public readonly DataSet minor;

            /// <summary>Physical length of the ruler, and the share of the edge its baseline takes.</summary>
            public readonly float length;
            public readonly float lengthF;

            public readonly int nMajors;
            public readonly int nMinors;

            public readonly float unitF;
            public readonly string units;

            /// <summary>
            /// The ruler of the preset whose first value is name: its baseline, tick and label
            /// templates are looked up by the names the preset lists, and the baseline's extent
            /// along the side gives lengthF.
            /// </summary>
            public Ruler(RulerSet owner, string name, Side side)
            {
                this.side = side;
                this.vertical = side == Side.Left || side == Side.Right;
                DataSet model = owner.getModel();
                DataSet preset = Activator.seek(model, Model.Preset.Name, Model.Preset.value, name);
                string[] refs = (preset == null || !preset.contains(Model.Preset.value)) ? new string[] { name } : (string[]) preset.get(Model.Preset.value).toArray();
                baseline = Activator.seek(model, Dicom.Graphic, Model.Graphic.name, refs[0]);
                major = refs.Length > 1 ? Activator.seek(model, Dicom.Graphic, Model.Graphic.name, refs[1]) : null;
                minor = refs.Length > 2 ? Activator.seek(model, Dicom.Graphic, Model.Graphic.name, refs[2]) : null;
                label = refs.Length > 3 ? Activator.seek(model, Dicom.Text, Model.Text.Label.name, refs[3]) : Activator.seek(model, Dicom.Text, Model.Text.Template.name, Model.Text.Template.Name);
                ruler = baseline;
                DataSet unit = refs.Length > 4 ? Activator.seek(model, Model.Unit.Name, Model.Unit.name, refs[4]) : null;
                units = unit == null ? "mm" : unit.getStringAt(Model.Unit.value, 0, "mm");
                unitF = unit == null ? 1f : (float) unit.getDoubleAt(Model.Unit.factor, 0, 1.0);
                length = preset == null ? 0f : (float) preset.getDoubleAt(Model.Preset.length, 0, 0.0);
                nMajors = preset == null ? 0 : preset.getIntAt(Model.Preset.majors, 0, 0);
                nMinors = preset == null ? 0 : preset.getIntAt(Model.Preset.minors, 0, 0);
                float[] b = (baseline == null || !baseline.contains(0x00700022)) ? new float[0] : (float[]) baseline.get(0x00700022).toArray();
                lengthF = b.Length < 4 ? 0f : System.Math.Abs(vertical ? b[3] - b[1] : b[2] - b[0]);
            }
        }
    }
}
