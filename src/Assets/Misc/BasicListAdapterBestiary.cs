/*
 * Lists creatures for the bestiary in an OSA scroll view. When the adapter finishes initializing,
 * ReloadListFull gathers creature prefabs, loading every Mob under Resources if none are assigned.
 * It keeps the first prefab of each creatureID and fills Data with those that pass the location
 * checkboxes stored in PlayerPrefs; Data's count sizes the list. OSA then calls UpdateViewsHolder
 * for the visible rows: creatures with a positive Score show their name and score, and the rest
 * show "???" with a black icon and a button that can't be pressed. A click records selectedIndex,
 * redraws the rows to highlight it and hands the creature to BestiaryDetailsManager.
 */
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Your.Namespace.Here.UniqueStringHereToAvoidNamespaceConflicts.Lists
{
    // The bestiary's creature list: every known creature of the selected locations, one row each.
    public class BasicListAdapterBestiary : OSA<BaseParams, BasicListAdapterBestiary.BestiaryItemViewsHolder>
    {
        public class BestiaryItemViewsHolder : BaseItemViewsHolder
        {
            public Image icon;
            public Text title;
            public Button button;

            public override void CollectViews()
            {
                base.CollectViews();
                // The Icon child is optional. The title is the first Text found under the row, and
                // the Button must sit on the row root itself.
                Transform iconTransform = root.Find("Icon");
                icon = iconTransform ? iconTransform.GetComponent<Image>() : null;
                title = root.GetComponentInChildren<Text>();
                button = root.GetComponent<Button>();
            }
        }

        public static BasicListAdapterBestiary Instance;

        // creature prefabs; empty: every Mob under Resources
        public List<Mob> allCreatures = new List<Mob>();
        public Dictionary<string, Creature> itemsDictionary = new Dictionary<string, Creature>();
        public List<Mob> Data = new List<Mob>();
        public int selectedIndex = -1;

        void Awake()
        {
            Instance = this;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            ReloadListFull();
        }

        public void ReloadListFull()
        {
            // Before OSA is initialized ResetItems can't run, so an earlier call does nothing;
            // OnInitialized calls this again once the adapter is ready.
            if (!IsInitialized) return;

            // The Resources load runs only while the list is empty, so later reloads reuse the set
            // loaded the first time.
            if (allCreatures.Count == 0)
                allCreatures.AddRange(Resources.LoadAll<Mob>(""));

            itemsDictionary.Clear();
            Data.Clear();
            foreach (Mob mob in allCreatures)
            {
                // When two prefabs share a creatureID, only the first is kept, so each creature
                // appears once in the dictionary and in Data.
                if (mob == null || itemsDictionary.ContainsKey(mob.creatureID)) continue;

                itemsDictionary.Add(mob.creatureID, mob);
                if (InSelectedLocation(mob))
                    Data.Add(mob);
            }
            ResetItems(Data.Count);
        }

        public void UpdateLocationsList()
        {
            ReloadListFull();
        }

        public void ResetSelectedIndex()
        {
            selectedIndex = -1;
            Refresh();
        }

        static bool InSelectedLocation(Mob mob)
        {
            if (mob.locations == null || mob.locations.Count == 0) return true;

            foreach (LocationData ld in mob.locations)
            {
                // A key that was never set defaults to 1, so locations never toggled count as
                // selected. A mob found in several locations shows if any one of them is selected.
                if (PlayerPrefs.GetInt("bestyLocationsSelected_" + ld.location, 1) == 1)
                    return true;
            }
            return false;
        }

        protected override BestiaryItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            var holder = new BestiaryItemViewsHolder();
            holder.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
            if (holder.button)
                holder.button.onClick.AddListener(() => OnItemClicked(holder.ItemIndex));
            return holder;
        }

        protected override void UpdateViewsHolder(BestiaryItemViewsHolder holder)
        {
            Mob mob = Data[holder.ItemIndex];
            bool known = mob.Score > 0;

            if (holder.title)
                holder.title.text = known ? LanguageManager.Instance.GetTextValue("mobName_" + mob.creatureID) + " (" + mob.Score + ")" : "???";
            if (holder.icon)
            {
                holder.icon.sprite = mob.customPreviewSprite != null ? mob.customPreviewSprite : mob.icon;
                holder.icon.color = known ? Color.white : Color.black;
            }
            if (holder.button)
                holder.button.interactable = known;
            if (holder.root.GetComponent<Image>())
                holder.root.GetComponent<Image>().color = holder.ItemIndex == selectedIndex ? Color.white : Color.grey;
        }

        public void OnItemClicked(int index)
        {
            if (index < 0 || index >= Data.Count) return;

            selectedIndex = index;
            Refresh();
            if (BestiaryDetailsManager.Instance)
                BestiaryDetailsManager.Instance.ShowBestiaryDetails(Data[index]);
        }
    }
}
