/*
 * Lists enemy kinds, with KamikazeBuzzer first and therefore the default.
 */
namespace Oblerio
{
    public enum EnemyType
    {
        KamikazeBuzzer,
        Enemy02,
        Enemy03,
        Enemy05,
        Enemy07,
        Enemy08,
        Enemy10,
        Enemy12,
    }
}
