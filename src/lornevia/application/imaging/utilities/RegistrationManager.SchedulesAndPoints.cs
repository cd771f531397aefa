namespace lornevia.application.imaging.utilities {
    using java.io;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    using lornevia.toolkit.utility;
    using Vector = lornevia.toolkit.utility.Vector;

    public partial class RegistrationManager {

        public sealed partial class Model {
            private static DataSet templateDataSet;

            /// <summary>
            /// A copy of the template that completes a connected model: an empty RegistrationManager
            /// data set, made once.
            /// </summary>
            public static DataSet template() {
                lock (typeof(Model)) {
                    if (templateDataSet == null) {
                        templateDataSet = ContextBroker.infospace().createDataSet(Name);
                    }
                }
                return (DataSet)templateDataSet.copy();
            }
        }

        /// <summary>
        /// The stack's axes are the image's row and column directions and its normal, so the
        /// matrix turns patient coordinates into them.
        /// </summary>
        private Matrix getPatientToStackMatrix(DataSet image) {
            return lornevia.imaging.ImageTransform.patientToImageMatrix(image);
        }

        /// <summary>
        /// Chooses a schedule of the schedules folder; its number of points is the number of point
        /// pairs a registration needs.
        /// </summary>
        public virtual void setSchedule(string schedule) {
            File file = new File(this.schedulesDir + File.separator + schedule);
            this.scheduleFileName = file.getPath();
            this.numRegPoints = this.getNumberOfPoints(file);
        }

        /// <summary>
        /// Builds the reference slice stack at once from the data view (every thinOutZ-th image)
        /// and takes the named schedule of the fully automatic schedules, when there is one; a
        /// null view only releases the stack.
        /// </summary>
        /// <returns>Whether a reference stack is in place.</returns>
        public virtual bool assignReferenceDataView(DataView dataView, string schedule) {
            if (this.ssRef != null) {
                this.ssRef.releaseSliceStack();
                this.ssRef = null;
            }
            if (dataView == null || dataView.content().size() == 0) {
                return false;
            }
            if (schedule != null) {
                string path = this.schedulesFullyAutoDir + File.separator + schedule;
                if (new File(path).exists()) {
                    this.regEngine.SetSchedule(path);
                }
            }
            this.ssRef = new RegistrationSliceStack(this, dataView.content(), this.thinOutZ);
            return this.ssRef.getSliceStack() != null;
        }

        /// <summary> Reads the points a file holds ("id x y z" a line) onto the viewer.</summary>
        private void loadPoints(string path, Viewer viewer) {
            File file = new File(path);
            if (viewer == null || !file.exists()) {
                return;
            }
            BufferedReader reader = new BufferedReader(new FileReader(file));
            try {
                string line;
                while ((line = reader.readLine()) != null) {
                    if (line.Trim().Length == 0) {
                        continue;
                    }
                    string[] values = splitLine(line);
                    RegistrationPoint point = new RegistrationPoint(viewer);
                    point.setPoint(new Vector(java.lang.Double.parseDouble(values[1]), java.lang.Double.parseDouble(values[2]), java.lang.Double.parseDouble(values[3])));
                    point.setId(new java.lang.Integer(java.lang.Integer.parseInt(values[0])));
                    this.addPoint(point, false);
                    point.updatePointLocation();
                }
            } finally {
                reader.close();
            }
        }

        /// <summary> Writes the points to a file, "id x y z" a line.</summary>
        private void savePoints(string path, object[] points) {
            System.Text.StringBuilder lines = new System.Text.StringBuilder();
            for (int index = 0; index < points.Length; index++) {
                RegistrationPoint point = (RegistrationPoint)points[index];
                Vector vector = point.getPoint();
                lines.Append(point.getId().intValue() + SPACE + java.lang.Double.toString(vector.x()) + SPACE + java.lang.Double.toString(vector.y()) + SPACE + java.lang.Double.toString(vector.z())).Append('\n');
            }
            System.IO.File.WriteAllText(path, lines.ToString());
        }
    }
}
