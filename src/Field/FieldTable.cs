/*
 * Empty singleton asset type for field data; it declares no members.
 */
using Quiz;

namespace Field
{
    public class FieldTable : SingletonScriptableObject<FieldTable>
    {
    }
}
