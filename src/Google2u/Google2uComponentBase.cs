/*
 * Component base with two overridable hooks, one receiving a row of strings and one clearing, both
 * empty here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Google2u
{
    public class Google2uComponentBase : MonoBehaviour
    {
        public virtual void AddRowGeneric(List<string> input)
        {
        }

        public virtual void Clear()
        {
        }
    }
}
