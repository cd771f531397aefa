using System;
using java.lang;
using java.io;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System;

namespace lornevia.application.imaging.utilities {
        /// <summary>
        /// One named point within a named group. Equality and hashing cover group, pin and
        /// coordinates, but not the enabled flag or attached data.
        /// </summary>
        public class GroupMember {
        private string groupName;
        private string pinName;
        private int[] point;
        private bool enabled;
        private object data;

                public
                GroupMember()
        {
        }

                public
                GroupMember(string groupName, string pinName, int[] point)
        {
            this.groupName = groupName;
            this.pinName = pinName;
            this.point = point;
            // A member built with values starts enabled; the no-argument constructor leaves it
            // disabled with all fields null.
            enabled = true;
            this.data = null;
        }

        public virtual void setGroupName(string name)
        {
            groupName = name;
        }

        public virtual string getGroupName()
        {
            return groupName;
        }

        public virtual void setPin(string pinName)
        {
            this.pinName = pinName;
        }

        public virtual string getPinName()
        {
            return pinName;
        }

        public virtual void setPoint(int[] point)
        {
            this.point = point;
        }

        public virtual int[] getPoint()
        {
            return point;
        }

        public virtual void setData(object data)
        {
            this.data = data;
        }

/**
 * Accessor for the data stored in the bundle.
 *
 * @return  The data stored in the bundle.
 */
        public virtual object getData()
        {
            return data;
        }

        public virtual void setEnabled(bool enabled)
        {
            this.enabled = enabled;
        }

/**
 * Accessor that returns whether or not this pin is part of the currently selected imageOverlay
 * and is therefore enabled.
 *
 * @return  <code>true</code> if the currently selected overlay contains this pin, otherwise return
 * <code>false</code>.
 */
        public virtual bool getEnabled()
        {
            return enabled;
        }

/**
 * Override hashCode as required by Object.equals.
 *
 * @return  The int hash code.
 */
        public override int GetHashCode()
        {
            // Hash inputs match those of Equals, so equal members hash alike. A null point throws
            // here, so a point must be set before the member is hashed.
            int hashCode = StringImpl.hashCode(groupName) + StringImpl.hashCode(pinName);

            for (int i = 0; i < point.Length; i++)
            {
                hashCode += point[i];
            }

            return hashCode;
        }

/**
 * Defines an equals method for the class.  The equals method compares the pin name, pin
 * group and coords for the Group members passed in.
 *
 * @param   o    The object to be compared for equality.
 *
 * @return  <code>true</code> if the two objects are equal, otherwise <code>false</code>.
 */
        public override bool Equals(object o)
        {
            if (!(o is GroupMember))
            {
                return false;
            }

            // Names are compared with the string equality operator, so two names with equal text
            // match even as different instances.
            if (groupName != ((GroupMember) o).groupName)
            {
                return false;
            }

            if (pinName != ((GroupMember) o).pinName)
            {
                return false;
            }

            // Points of different lengths are never equal, and a null point on either side throws.
            if (point.Length != ((GroupMember) o).point.Length)
            {
                return false;
            }

            for (int i = 0; i < point.Length; i++)
            {
                if (point[i] != ((GroupMember) o).point[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
