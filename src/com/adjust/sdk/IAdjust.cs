/*
 * Declares the Adjust operations an implementation supplies: starting with an AdjustConfig, enable
 * and offline switches, pause and resume hooks, event tracking, and device token and referrer
 * setters.
 */
namespace com.adjust.sdk {
    /// <summary> Adjust interface. </summary>
    public interface IAdjust {
        bool isEnabled();
        void onPause();
        void onResume();
        void setEnabled(bool enabled);
        void setOfflineMode(bool enabled);
        void start(AdjustConfig adjustConfig);
        void trackEvent(AdjustEvent adjustEvent);
        void setDeviceToken(string deviceToken);
        void setReferrer(string referrer);
    }
}
