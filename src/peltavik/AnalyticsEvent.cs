/*
 * Chainable analytics event whose AddParam ignores its arguments and returns the same object;
 * NullEvent lazily creates one such instance and then shares it.
 */
namespace peltavik {
    public abstract class AnalyticsEvent
    {
        private static AnalyticsEventNull _NullEvent;
        public static AnalyticsEvent NullEvent {
            get {
                return _NullEvent ?? (_NullEvent = new AnalyticsEventNull());
            }
        }

        public AnalyticsEvent AddParam(string Key, string Value)
        {
            return this;
        }

        private sealed class AnalyticsEventNull : AnalyticsEvent
        {
        }
    }
}
