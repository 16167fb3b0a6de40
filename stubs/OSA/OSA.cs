// Stand-in for Com.TheFallenGames.OSA.Core (Optimized ScrollView Adapter package): a list adapter that makes one views holder per item from a prefab, all kept (no recycling), headless.
using System.Collections.Generic;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
    public enum ItemCountChangeMode
    {
        RESET,
        INSERT,
        REMOVE
    }

    [System.Serializable]
    public class BaseParams
    {
        public RectTransform Content;
        public RectTransform ItemPrefab;
    }

    public abstract class BaseItemViewsHolder
    {
        public RectTransform root;
        public int ItemIndex;

        public virtual void Init(RectTransform itemPrefab, RectTransform parent, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            root = (RectTransform)Object.Instantiate(itemPrefab.gameObject, parent).transform;
            ItemIndex = itemIndex;
            if (activateRootGameObject)
            {
                root.gameObject.SetActive(true);
            }
            if (callCollectViews)
            {
                CollectViews();
            }
        }

        public virtual void CollectViews()
        {
        }
    }

    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField]
        protected TParams _Params;

        protected List<TItemViewsHolder> _VisibleItems = new List<TItemViewsHolder>();

        public TParams Parameters
        {
            get { return _Params; }
        }

        public bool IsInitialized { get; private set; }

        protected virtual void Start()
        {
            Init();
        }

        public virtual void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;
            if (_Params != null && _Params.ItemPrefab != null)
            {
                _Params.ItemPrefab.gameObject.SetActive(false);
            }
            OnInitialized();
        }

        protected virtual void OnInitialized()
        {
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        public int GetItemsCount()
        {
            return _VisibleItems.Count;
        }

        /// <summary>
        /// Every index in range gives a holder, because a holder exists for each item; OSA gives
        /// null for items scrolled out of view.
        /// </summary>
        public TItemViewsHolder GetItemViewsHolderIfVisible(int itemIndex)
        {
            return itemIndex >= 0 && itemIndex < _VisibleItems.Count ? _VisibleItems[itemIndex] : null;
        }

        public virtual void ResetItems(int itemsCount, bool contentPanEndEdgeStationary = false, bool keepVelocity = false)
        {
            ChangeItemsCount(ItemCountChangeMode.RESET, itemsCount, -1, contentPanEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// contentPanEndEdgeStationary and keepVelocity are ignored because nothing scrolls here;
        /// in OSA they decide where the content sits and how fast it keeps moving after the change.
        /// </summary>
        public virtual void ChangeItemsCount(ItemCountChangeMode changeMode, int itemsCount, int indexIfInsertingOrRemoving = -1, bool contentPanEndEdgeStationary = false, bool keepVelocity = false)
        {
            if (changeMode == ItemCountChangeMode.RESET)
            {
                foreach (TItemViewsHolder holder in _VisibleItems)
                {
                    if (holder.root != null)
                    {
                        Destroy(holder.root.gameObject);
                    }
                }
                _VisibleItems.Clear();
                for (int i = 0; i < itemsCount; i++)
                {
                    _VisibleItems.Add(CreateViewsHolder(i));
                }
            }
            else if (changeMode == ItemCountChangeMode.INSERT)
            {
                int at = indexIfInsertingOrRemoving < 0 ? _VisibleItems.Count : Mathf.Min(indexIfInsertingOrRemoving, _VisibleItems.Count);
                for (int i = 0; i < itemsCount; i++)
                {
                    _VisibleItems.Insert(at + i, CreateViewsHolder(at + i));
                }
            }
            else
            {
                int at = Mathf.Clamp(indexIfInsertingOrRemoving, 0, _VisibleItems.Count);
                int count = Mathf.Min(itemsCount, _VisibleItems.Count - at);
                for (int i = 0; i < count; i++)
                {
                    if (_VisibleItems[at].root != null)
                    {
                        Destroy(_VisibleItems[at].root.gameObject);
                    }
                    _VisibleItems.RemoveAt(at);
                }
            }
            Refresh();
        }

        public virtual void Refresh()
        {
            for (int i = 0; i < _VisibleItems.Count; i++)
            {
                _VisibleItems[i].ItemIndex = i;
                UpdateViewsHolder(_VisibleItems[i]);
            }
        }
    }
}
