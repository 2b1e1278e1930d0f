/*
 * Empty base component for data sources: subclasses override load, clear and retrieve, while the
 * defaults yield once or return default values.
 */
using System.Collections;
using UnityEngine;

public class DataProvider : MonoBehaviour {

    public virtual IEnumerator AsyncLoad(){ yield return null; }
    public virtual void Clear(){}
    public virtual void Retrieve(){}
    public virtual T Retrieve<T>(){ return default(T); }
}
