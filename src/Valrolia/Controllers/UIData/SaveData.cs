/*
 * Serialized root object that holds the progress list for every topic.
 */
using System;
using System.Collections.Generic;

namespace Valrolia.Controllers.UIData
{
    [Serializable]
    public class SaveData
    {
        public List<ProgressData> progressData;
    }
}
