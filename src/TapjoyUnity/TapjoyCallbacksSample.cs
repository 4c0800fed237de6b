/*
 * TapjoyRuntimeCallbacks subclass whose single override returns an empty string.
 */
namespace TapjoyUnity
{
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks {

        public override string GetFyberUserId()
        {
            return string.Empty;
        }

    }
}
