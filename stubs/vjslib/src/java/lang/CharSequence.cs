// Stand-in for the J# runtime (vjslib): java.lang.CharSequence, a readable sequence of chars.
namespace java.lang
{
    public interface CharSequence
    {
        char charAt(int index);

        int length();

        CharSequence subSequence(int start, int end);
    }
}
