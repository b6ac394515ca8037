/*
 * Narrows AssetReferenceGeneric to GameObject. The conversions are redeclared because the base
 * ones produce and accept AssetReferenceGeneric<GameObject>, not this type.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

[Serializable]
public class PrefabReference : AssetReferenceGeneric<GameObject>
{
    [SerializeField]
    private bool m_allowNullReferenceInitial;

    public PrefabReference( GameObject asset ) : base( asset )
    {
    }

	public static implicit operator PrefabReference( GameObject asset )
	{
		return new PrefabReference( asset );
	}
	
	public static implicit operator GameObject( PrefabReference reference )
	{
		return reference.GetAsset();
	}
}
