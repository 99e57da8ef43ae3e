/*
 * Numbers board versions from one, so the default zero matches no named member.
 */
namespace ConfigurationManager
{
    public enum BOARD_VERSION
    {
        Known = 1,
        Legacy = 2,
        New = 3
    }
}
