/*
 * Turns a name into one not yet in the given list by appending a counting suffix.
 */
using System.Collections.Generic;

namespace RvBatchTransmit.Helpers
{
    public static class StringExtensions
    {
        public static string MakeUnique(this string modelName, List<string> names)
        {
            if (modelName == null) return null;

            if (!names.Contains(modelName)) return modelName;
            else
            {
                string baseName = modelName;
                int idx = 0;
                // Tries "Name (1)", "Name (2)" and so on. If names holds "Model" and "Model (1)",
                // then "Model" returns "Model (2)". The list itself is left unchanged.
                while(names.Contains(modelName))
                {
                    idx++;
                    modelName = $"{baseName} ({idx})";
                }
                return modelName;
            }
        }
    }
}
