/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
namespace LanguagesLibrary
{
    public class LibraryPlaceholder
    {
        public LibraryPlaceholder() { }
    }
}
