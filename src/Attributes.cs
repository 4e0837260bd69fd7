/// <summary>
/// Field attributes; MiscUtils.DontDestroyObjectDeeply recurses only into non-array fields marked
/// with OwnedAttribute.
/// </summary>
public class OwnedAttribute : System.Attribute {
}

public class SpecAttribute : System.Attribute {
    public string resourcePath;

    public SpecAttribute(string resourcePath) {
        this.resourcePath = resourcePath;
    }
}

public class TransientAttribute : System.Attribute {
}
