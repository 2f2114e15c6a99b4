/*
 * Value pair of a numeric id and a name; a default instance has Id 0 and Name null.
 */
namespace ProtocolCoreModule.Structure
{
    public struct MIPIMember
    {
        public int Id;
        public string Name;

        public MIPIMember(int id, string mem)
        {
            Id = id;
            Name = mem;
        }
    }
}
