/*
 * Empty singleton asset type for field data; it declares no members.
 */

namespace Field
{
    public class FieldTable : SingletonScriptableObject<FieldTable>
    {
    }
}
