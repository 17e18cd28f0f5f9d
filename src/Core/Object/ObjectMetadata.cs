/*
 * Maps auto-attached field names to their AutoFieldData descriptions.
 */
using System.Collections.Generic;

namespace Lycoris.Core.Object;

internal class ObjectMetadata
{
    public Dictionary<string, AutoFieldData> AutoFields = new();
}
