/*
 * Implemented by views that react to the Android back key through BackStack.
 */
namespace SOLDANO {
	public interface BackKeyReceiver {
		void AndroidBackKey();
	}
}
