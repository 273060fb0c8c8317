/*
 * Declares an empty public class Structs with no members.
 */
namespace StructNxLib
{
    public class Structs
    {

    }
}
