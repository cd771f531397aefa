/*
 * Declares one listener interface per event kind, each extending java.util.EventListener with a
 * single occurred method that takes that kind's event.
 */
using java.util;

namespace lornevia.imaging.viewer.events
{
    public interface ActionListener : EventListener
    {
        void occurred(ActionEvent e);
    }

    public interface ActivationListener : EventListener
    {
        void occurred(ActivationEvent e);
    }

    public interface BorderListener : EventListener
    {
        void occurred(BorderEvent e);
    }

    public interface KeyListener : EventListener
    {
        void occurred(KeyEvent e);
    }

    public interface MouseListener : EventListener
    {
        void occurred(MouseEvent e);
    }
}
