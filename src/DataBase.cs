/*
 * Singleton base that adds a public refresh flag; the component also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class DataBase<T> : SingletonBase<T> where T : SingletonBase<T>
{
    public bool refresh;
}
