/// <summary>
/// World difficulty keys with explicit values; NONE is 0 and the default.
/// </summary>
public enum WorldDifficulty
{
    NONE = 0,
    /// <summary>
    /// Each value is group times 100 plus index, e.g. World_0305 is 3*100 + 5 = 305.
    /// </summary>
    World_0101 = 101,
    World_0102 = 102,
    World_0103 = 103,
    World_0104 = 104,
    World_0105 = 105,
    World_0201 = 201,
    World_0202 = 202,
    World_0203 = 203,
    World_0204 = 204,
    World_0205 = 205,
    World_0301 = 301,
    World_0302 = 302,
    World_0303 = 303,
    World_0304 = 304,
    World_0305 = 305,
    World_0401 = 401,
    World_0402 = 402,
    World_0403 = 403,
    World_0404 = 404,
    World_0405 = 405,
    /// <summary>
    /// Group five holds six entries, the others five each.
    /// </summary>
    World_0501 = 501,
    World_0502 = 502,
    World_0503 = 503,
    World_0504 = 504,
    World_0505 = 505,
    World_0506 = 506,
}
