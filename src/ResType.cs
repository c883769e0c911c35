/// <summary>
/// Kinds of resource as plain enum values, numbered 0 to 8 in order.
/// </summary>
public enum ResType
{
    ResType_Text,
    ResType_Audio,
    ResType_Texture,
    ResType_Animation,
    ResType_Material,
    ResType_Sprite,
    ResType_UI,
    ResType_GameObject,
    ResType_Atlas,
}
