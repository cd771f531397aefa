// Stand-in for joedk.util.Appender of the joedk SDK (joedk.dll): the only caller, ConferenceMgr, creates one and
// calls nothing on it.
namespace joedk.util
{
    public class Appender
    {
        public Appender()
        {
        }
    }
}
