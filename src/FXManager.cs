/*
 * Pools effect instances by GameObject name in two multi-value dictionaries, one for active and
 * one for inactive instances. MakeFXData instantiates a prefab, names it after the prefab so the
 * name serves as the pool key, parents it and files it as inactive. ActivateFX takes the first
 * inactive instance or makes one, moves it to the active set and activates it. Instances come back
 * through their own FXData, which calls AddDisabledFXData to be parked again or AddDestroyFXData
 * to be removed. Init must run before Clear or AddDisabledFXData use myTransform, and SetRootUI
 * must run before any NGUI effect is created or parked.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Candlelight;

///
/// @class FXManager
///
/// FX를 총괄하는 매니저 클래스.
///
///
public class FXManager : Singleton<FXManager>
{
    private Transform myTransform;

    private MultiValueDictionary<string, FXData> _enabledFXDataMultiDic = new MultiValueDictionary<string, FXData>();
    private MultiValueDictionary<string, FXData> _disabledFXDataMultiDic = new MultiValueDictionary<string, FXData>();

    private GameObject targetNGUI;
    private GameObject targetNGUIFX;

    /// @override
    public override void Init()
    {
        // 필수 객체 연결
        myTransform = transform;
    }

    public void SetRootUI(GameObject go)
    {
        // FX Root Setting
        targetNGUI = go;
        // Reuses an existing child named "UI FX" under the given root; otherwise it creates one
        // with an identity local transform, so NGUI effects parked under it take on the root's
        // space unchanged.
        Transform targetTransform = targetNGUI.transform.FindChild("UI FX");
        if (targetTransform != null)
        {
            targetNGUIFX = targetTransform.gameObject;
        }
        else
        {
            targetNGUIFX = new GameObject();
            targetNGUIFX.name = "UI FX";
            targetNGUIFX.transform.parent = targetNGUI.transform;
            targetNGUIFX.transform.localPosition = Vector3.zero;
            targetNGUIFX.transform.localScale = Vector3.one;
            targetNGUIFX.transform.localRotation = Quaternion.identity;
        }
    }

    public void LoadFXList(List<FXLoadData> list)
    {
        for (int i=0; i<list.Count; ++i)
        {
            LoadFX(list[i].name, list[i].count, list[i].fromAssetBundle);
        }
    }

    public void Clear()
    {
        // Does nothing while the application is quitting.
        if (IsApplicationQuitting) return;

        // Destroys direct children of the manager, walking indices from last to first; NGUI
        // effects parked under the UI FX object are not its children, so here they are dropped
        // from both dictionaries without being destroyed.
        for (int i = myTransform.childCount - 1; i >= 0; --i)
        {
            Transform child = myTransform.GetChild(i);
            Destroy(child.gameObject);
        }
        _enabledFXDataMultiDic.Clear();
        _disabledFXDataMultiDic.Clear();
    }

    public void AddEnabledFXData(FXData fx)
    {
        // Keys come from fx.name, which MakeFXData sets to the prefab name, so renaming an
        // instance would file it under a different pool.
        _enabledFXDataMultiDic[fx.name].Add(fx);
        _disabledFXDataMultiDic[fx.name].Remove(fx);
    }

    public void AddDisabledFXData(FXData fx)
    {
        _enabledFXDataMultiDic[fx.name].Remove(fx);
        _disabledFXDataMultiDic[fx.name].Add(fx);

        // Re-parents the parked instance so it leaves wherever the caller had placed it.
        if (fx.Type == FXData.FXType.GAME)
        {
            fx.transform.parent = myTransform;
        }
        else if (fx.Type == FXData.FXType.NGUI)
        {
            fx.transform.parent = targetNGUIFX.transform;
        }
    }

    public void AddDestroyFXData(FXData fx)
    {
        _enabledFXDataMultiDic[fx.name].Remove(fx);
        Destroy(fx.gameObject);
    }

    // FX프리팹을 로드해서 새로 만들어 반환하고, 프리팹이 없을 경우 null을 반환.
    public FXData MakeFXData(string fxPrefabName, bool fromAssetBundle = true) 
    {
        FXData fx = null;

        // fx소스 로드
        GameObject fxPrefab = null;
        if (fromAssetBundle == true)
        {
            fxPrefab = ResourceHelper.LoadFX(fxPrefabName);
        }
        else
        {
            fxPrefab = ResourceHelper.LoadPrefab("FX/" + fxPrefabName);
        }

        if (fxPrefab != null)
        {
            // fx 만들기
            GameObject go = Instantiate(fxPrefab) as GameObject;
            go.name = fxPrefabName;
            fx = go.GetComponent<FXData>();
            fx.fxManager = this;

            if (fx.Type == FXData.FXType.GAME)
            {
                fx.gameObject.transform.parent = transform;
            }
            else if (fx.Type == FXData.FXType.NGUI)
            {
                fx.gameObject.transform.parent = targetNGUIFX.transform;
                fx.gameObject.transform.localPosition = Vector3.zero;
                fx.gameObject.transform.localScale = Vector3.one;
                fx.gameObject.transform.localRotation = Quaternion.identity;
            }
            // New instances start inactive and sit in the inactive list, so ActivateFX handles
            // them the same way as returned ones.
            fx.SetActive(false);

            _disabledFXDataMultiDic[fxPrefabName].Add(fx);
        }
        return fx;
    }

    // FX프리팹을 count만큼 새로 만들어서 비활성 목록에 추가(프레임마다 하나씩).
    public IEnumerator MakeFXData(string fxPrefabName, int count, bool fromAssetBundle = true) 
    {
        FXData fx = null;

        // fx소스 로드
        GameObject fxPrefab = null;
        if (fromAssetBundle == true)
        {
            fxPrefab = ResourceHelper.LoadFX(fxPrefabName);
        }
        else
        {
            fxPrefab = ResourceHelper.LoadPrefab("FX/" + fxPrefabName);
        }

        if (fxPrefab != null)
        {
            for (int i=0; i<count; ++i)
            {
                // fx 만들기
                GameObject go = Instantiate(fxPrefab) as GameObject;
                go.name = fxPrefabName;
                fx = go.GetComponent<FXData>();
                fx.fxManager = this;

                if (fx.Type == FXData.FXType.GAME)
                {
                    fx.gameObject.transform.parent = transform;
                }
                else if (fx.Type == FXData.FXType.NGUI)
                {
                    fx.gameObject.transform.parent = targetNGUIFX.transform;
                    fx.gameObject.transform.localPosition = Vector3.zero;
                    fx.gameObject.transform.localScale = Vector3.one;
                    fx.gameObject.transform.localRotation = Quaternion.identity;
                }
                fx.SetActive(false);

                _disabledFXDataMultiDic[fxPrefabName].Add(fx);
                // Yields after each instance so creation is spread one per frame: a count of 3
                // takes three frames, and a count of 0 or less creates nothing.
                yield return null;
            }
        }
    }

    public FXData GetDeadFXData(string fxName)
    {
        // Returns the first inactive instance without moving it to the active set or activating
        // it; if none exists it makes one from the asset bundle.
        List<FXData> deadFXList = _disabledFXDataMultiDic[fxName];
        //// 죽은 FX가 없다면 새로 생성
        if (deadFXList.Count == 0)
        {
            return MakeFXData(fxName);
        }
        //// 죽은 FX를 반환해줍니다.
        return deadFXList[0];
    }

    /// 원하고자 하는 Prefab의 FX객체를 반환해주되, 없을 경우 새로 만들어서 반환.
    public FXData ActivateFX(string fxName, bool fromAssetBundle = true)
    {
        FXData fx = null;
        List<FXData> deadFXList = _disabledFXDataMultiDic[fxName];

        //// 그 이펙트가 없다면
        if (deadFXList.Count == 0)
        {
            //// 해당 이펙트 신규 생성.
            fx = MakeFXData(fxName, fromAssetBundle);
        }
        //// 죽은 FX가 있다면
        else
        {
            //// FX를 활성화하고 반환해줍니다.
            fx = deadFXList[0];
        }

        // Null only when the prefab could not be loaded.
        if (fx == null) return null;
        // AddEnabledFXData takes the instance out of the inactive list, so the next call picks a
        // different instance.
        AddEnabledFXData(fx);
        fx.SetActive(true);

        return fx;
    }

    public FXData ActivateFX(string fxName, Vector3 position, bool fromAssetBundle = true)
    {
        FXData fx = null;
        List<FXData> deadFXList = _disabledFXDataMultiDic[fxName];

        //// 그 이펙트가 없다면
        if (deadFXList.Count == 0)
        {
            //// 해당 이펙트 신규 생성.
            fx = MakeFXData(fxName, fromAssetBundle);
        }
        //// 죽은 FX가 있다면
        else
        {
            //// FX를 활성화하고 반환해줍니다.
            fx = deadFXList[0];
        }

        if (fx == null) return null;
        AddEnabledFXData(fx);

        //// FX 위치 설정
        if (fx.Type == FXData.FXType.GAME)
        {
            fx.transform.position = position;
        }
        else if (fx.Type == FXData.FXType.NGUI)
        {
            fx.transform.position = GameUtil.worldToUIPoint(position);
        }

        fx.SetActive(true);

        return fx;
    }

    public void LoadFXSingle(string fxName)
    {
        // Creates a single instance only when no instance of that name exists in either set; null
        // or empty names are ignored.
        if (!string.IsNullOrEmpty(fxName) && LoadedFXCount(fxName) == 0)
        {
            MakeFXData(fxName);
        }
    }

    public void LoadFX(string fxName, bool duplicate = false)
    {
        if (!string.IsNullOrEmpty(fxName))
        {
            // With duplicate set, adds one more instance no matter how many already exist.
            if (duplicate == true)
            {
                MakeFXData(fxName);
            }
            else if (LoadedFXCount(fxName) == 0) // 같은 fx를 동시에 여러개 로드하는 경우는 없을 것라는 가정
            {
                MakeFXData(fxName);
            }
        }
    }

    public void LoadFX(string fxName, int count, bool fromAssetBundle)
    {
        if (!string.IsNullOrEmpty(fxName))
        {
            // Starts the one-per-frame coroutine; LoadFXList calls this for each entry, so several
            // names load side by side.
            StartCoroutine(MakeFXData(fxName, count, fromAssetBundle));
        }
    }

    public int LoadedFXCount(string fxName)
    {
        int count = 0;

        count += _enabledFXDataMultiDic[fxName].Count;
        count += _disabledFXDataMultiDic[fxName].Count;

        return count;
    }

    /// inner class
    public class FXLoadData
    {
        public string name;
        public int count;
        public bool fromAssetBundle = true;
    }
}
