/// <summary>
/// Scene names numbered from 0 in order; Open is the default.
/// </summary>
public enum SceneNames
{
    Open,
    Nanido,
    Typing,
    Room,
    Gallery,
    Title
}
