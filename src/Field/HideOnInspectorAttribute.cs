/*
 * Marker attribute with no members or logic of its own.
 */
using System;

namespace Field
{
    class HideOnInspectorAttribute : Attribute
    {
    }
}
