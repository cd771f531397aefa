/*
 * Mirrors a light held on the server as proxy type 111, keeping its source and intensity locally.
 * Each setter stores its value, then sends a full LI_SET message built from both fields, so the
 * server gets the whole state rather than only the changed field.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
    [JavaInterfaces("1;lornevia/toolkit/imaging/Topology+LightExporter;")]
    public sealed class Light : Proxy, Topology.LightExporter
    {
        private const int LI_SET = 610;

        private Vector source;
        private int intensity;

        /// <summary>
        /// Returns a new {@code Light} instance given a {@code Connection}
        /// instance.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>new {@code Light} instance</returns>
        public static Light newInstance(ImagingConnection connection)
        {
            return new Light(connection);
        }

        public Light(Connection connection) : base(connection, 111)
        {
            // Local defaults only; nothing is sent until a setter is called.
            source = new Vector(0d, 0d, 0d);
            intensity = 0;
        }

        public override int getType()
        {
            return 111;
        }

        public Vector getSource()
        {
            // Returns the stored object itself.
            return source;
        }

        public void setSource(Vector source)
        {
            this.source = source;
            liSet();
        }

        public int getIntensity()
        {
            return intensity;
        }

        public void setIntensity(int intensity)
        {
            this.intensity = intensity;
            liSet();
        }

        private void liSet()
        {
            // Only x and y of the source are sent, around fixed values and the intensity; the z
            // component never leaves this object.
            new Specific(this, LI_SET).pack(1f).pack((float)source.x()).pack((float)source.y()).pack(0f).pack(0f).pack(0f).pack(1f).pack(intensity).pack(0).pack(0).send();
        }

        /// <summary>
        /// Wraps a Proxy.Specific addressed to the light's me() and returns itself from pack so
        /// calls chain; only int and float values can be packed.
        /// </summary>
        private class Specific
        {
            private readonly Proxy.Specific inner;

            public Specific(Light light, int type)
            {
                inner = new Proxy.Specific(light.me(), type);
            }

            public virtual void send()
            {
                inner.send();
            }

            public virtual Specific pack(int value)
            {
                inner.pack(value);
                return this;
            }

            public virtual Specific pack(float value)
            {
                inner.pack(value);
                return this;
            }
        }
    }
}
