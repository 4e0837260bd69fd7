/// <summary>
/// Static file helpers keyed by path; FileExists returns false for any path, and the other two
/// return nothing.
/// </summary>
public class CustomXmlFormatter {
    public static void WriteToFile(string path, object obj) {
    }

    public static void ReadFromFile(string path, object obj) {
    }

    public static bool FileExists(string path) {
        return false;
    }
}
