/// <summary>
/// Developer-gated logging; IsEnabled is false for every Dev value, so Debug never prints.
/// </summary>
public class Log {
    public static bool IsEnabled(Dev dev) {
        return false;
    }

    public static void Debug(Dev dev, string message) {
        if (IsEnabled(dev))
            UnityEngine.Debug.Log(message);
    }
}
