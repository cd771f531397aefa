using com.ms.vjsharp.cor;

namespace lornevia.application.ui.login
{
  /**
   * Provides access to dialog functionality from the Login.
   */
  [JavaInterface()]
  public interface LoginUI
  {
    /**
     * Reapply all fields.
     */
    void reconfigure();

    /**
     * Reset all fields to empty.
     */
    void reset();
  }
}
