/*
 * Declares two lowercase-named operations, reconfigure and reset, under the JavaInterface
 * attribute.
 */
namespace lornevia.application.mirror.ui.login {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface LoginUI {
		void reconfigure();

		void reset();
	}
}
