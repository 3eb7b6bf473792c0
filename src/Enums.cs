/// <summary>
/// Declares an empty class with no members, fields or methods.
/// </summary>
class Enums
{
}
