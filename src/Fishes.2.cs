/// <summary>
/// Fish species as single-bit values, so several species combine into one integer mask with bitwise
/// OR.
/// </summary>
public enum Fishes
{
    Asp = 1,
    Bream = 2,
    Brook_Trout = 4,
    Brown_Trout = 8,
    Burbot = 16,
    Chub = 32,
    Crucian_Carp = 64,
    Eel = 128,
    Ide = 256,
    Perch = 512,
    Pike = 1024,
    Prussian_Carp = 2048,
    Rainbow_Trout = 4096,
    Roach = 8192,
    Rudd = 16384,
    Salmon = 32768,
    Tench = 65536,
    Zander = 131072,
    Ruffe = 262144,
    White_Fish = 524288,
    Bluegill = 1048576,
    Crappie = 2097152,
    Flounder = 4194304,
    Smelt = 8388608,
    Catfish = 16777216,
    Sturgeon = 33554432,
    Largemouth_Bass = 67108864,
    Smallmouth_Bass = 134217728,
    /// <summary>
    /// Barracuda is bit 28 (2^28), so all 29 species fit in a 32-bit int; for example, Asp | Pike =
    /// 1 | 1024 = 1025.
    /// </summary>
    Barracuda = 268435456
}
