/*
 * Carries a viewer cell action, such as a resize, move, focus change, image paint or cancel, as
 * one of the integer type codes. reallocate and release let an instance be filled again and
 * cleared, and ToString adds the type to the base event's text.
 */
using System;
using lornevia.util;
using lornevia.imaging.viewer;

namespace lornevia.imaging.viewer.events {
    public class ActionEvent : Event {
        /// <summary>
        /// Holds one of the codes 1 to 6; release resets it to 0, which matches none of them.
        /// </summary>
        private int type;

        public const int RESIZE     = 1;
        public const int MOVE       = 2;
        public const int GET_FOCUS  = 3;
        public const int LOSE_FOCUS = 4;
        public const int IMAGE_PAINT = 5;
        public const int CANCEL     = 6;
        
        public ActionEvent(int type, Viewer.Cell cell, Object nativeEvent) : base(cell, nativeEvent) {
            this.type = type;
        }
        
        /// <summary>
        /// Re-initialises the base event and then the type, so a released instance can be reused
        /// without creating a new one.
        /// </summary>
        public virtual void reallocate(int type, Viewer.Cell cell, Object nativeEvent) {
            base.reallocate(cell, nativeEvent);
            
            this.type = type;
        }
        
        public override void release() {
            this.type = 0;
            
            base.release();
        }

        public virtual int getType() {
            return this.type;
        }
        
        /// <summary>
        /// Appends the number and, for a known code, its name; for example, type 2 gives "
        /// [type=2{MOVE}]", while an unknown code such as 0 gives only " [type=0]".
        /// </summary>
        public override string ToString() {
            java.lang.StringBuffer sb = base.toStringBuffer();
            
            sb.append(" [type=");
            sb.append(java.lang.Integer.toString(this.getType()));
            
            switch(this.getType()) {
              case RESIZE:
                sb.append("{RESIZE}");
                break;
              case MOVE:
                sb.append("{MOVE}");
                break;
              case GET_FOCUS:
                sb.append("{GET_FOCUS}");
                break;
              case LOSE_FOCUS:
                sb.append("{LOSE_FOCUS}");
                break;
              case IMAGE_PAINT:
                sb.append("{IMAGE_PAINT}");
                break;
              case CANCEL:
                sb.append("{CANCEL}");
                break;
            }
            
            sb.append("]");
            
            return sb.ToString();
        }
    }
}
