// Stand-in for Wwise's Unity types: empty Event and Switch; the sound engine is not rebuilt.
namespace AK.Wwise
{
    public class Event
    {
    }

    public class Switch
    {
    }
}
