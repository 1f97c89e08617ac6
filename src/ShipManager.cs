/*
 * Keeps the player's ship list, the equipped ship and skin, and carries them to and from the
 * profile's ShipData string. Ship models are built from the serialized m_shipData list, and
 * CurrentShipIndex picks the equipped one. Equipping a ship or skin swaps modifiers in the
 * ShipModifierManager and tells SkinManager about the change. Most state changes end in
 * UpdateProfile, which serialises every ship with ConvertToJSON into
 * Profile.PlayerProfile.ShipData. Saved or awarded JSON goes the other way: ReadRawShipData parses
 * it into private ConvertedShipData, ShipInfo and SkinInfo objects, which LoadFromJSON and the
 * award methods then apply to the models by type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.MissionEditor;
using MelriLor.PCubed;

/// <summary>
/// A singleton, so other code reaches it through Instance; several methods below also go through
/// ShipManager.Instance rather than this.
/// </summary>
public class ShipManager : Singleton<ShipManager>
{
    // SHIP DATA.
    #region data we need to populate the ships.

    /// <summary>
    /// Gets the ships.
    /// </summary>
    /// <value>The ships.</value>
    public List<ShipModel> Ships
    {
        get { return m_ships; }
    }

    /// <summary>
    /// Gets the ModManager for any persistent ship upgrades we may have.
    /// </summary>
    /// <value>The mod manager.</value>
    public ShipModifierManager ModManager
    {
        get { return m_modManager; }
    }
    /// <summary>
    /// Authored ship definitions; PopulateShipListFromData turns each entry into one ShipModel,
    /// keeping this order.
    /// </summary>
    [SerializeField]
    private List<ShipModelData> m_shipData;
    /// <summary>
    /// Holds the modifier of the equipped skin: EquipShip and EquipSkin remove the old modifiers
    /// and add the new skin's modifier.
    /// </summary>
    [SerializeField]
    private ShipModifierManager m_modManager;

    /// <summary>
    /// Gets the current ship.
    /// </summary>
    /// <value>The current ship.</value>
    public ShipModel CurrentShip
    {
        // Reads the entry at CurrentShipIndex, so the list must be populated first; on an empty
        // m_ships the List indexer throws rather than returning null.
        get { return m_ships[CurrentShipIndex]; }
    }

    /// <summary>
    /// Index into m_ships, changed only by EquipShip through FindIndex, which compares references;
    /// it starts at 0, so before any equip the first ship counts as current.
    /// </summary>
    private int CurrentShipIndex = 0;

    /// <summary>
    /// Gets the duplicate skin value.
    /// </summary>
    /// <value>The duplicate skin value.</value>
    public int DuplicateSkinValue
    {
        get { return m_duplicateSkinValue; }
    }

    [SerializeField]
    private int m_duplicateSkinValue = 250;

    #endregion

    /// <summary>
    /// Built at runtime from m_shipData; a hard reset clears and rebuilds it, dropping any unlocks
    /// held only in memory until LoadFromJSON reapplies them.
    /// </summary>
    private List<ShipModel> m_ships = new List<ShipModel>();
    private int m_randomCount;
    /// <summary>
    /// Set once the list is built, so repeated PopulateShipListFromData calls skip the rebuild
    /// unless hardReset is passed.
    /// </summary>
    private bool m_initialised;

    public void Awake()
    {
        // The profile's ships are read before equipping the default ship writes them anew.
        string saved = Profile.PlayerProfile.ShipData;

        // We should already be populated?
        PopulateShipListFromData(false);

        // Passing false skips EquipDefaultShipSkin, so the chosen ship keeps the CurrentSkin its
        // model was built with.
        EquipDefaultShip(false);

        // A profile with no ship data keeps the default ship just equipped.
        if (!string.IsNullOrEmpty(saved))
        {
            LoadFromJSON(saved);
        }
    }

    /// <summary>
    /// Another save replaced the profile: the ships are built afresh and take its ships and skins.
    /// </summary>
    public void LoadFromProfile()
    {
        string saved = Profile.PlayerProfile.ShipData;
        // A hard reset is needed because LoadFromJSON only overwrites ships named in the JSON;
        // without it, unlocks from the previous profile would survive.
        Reset();
        if (!string.IsNullOrEmpty(saved))
        {
            LoadFromJSON(saved);
        }
    }

    /// <summary>
    /// Rebuilds every ShipModel regardless of m_initialised, then equips the first equippable ship
    /// with its first equippable skin; EquipShip saves the result to the profile.
    /// </summary>
    public void Reset()
    {
        // We should already be populated?
        PopulateShipListFromData(true);

        EquipDefaultShip(true);
    }

    public void PopulateShipListFromData(bool hardReset = false)
    {
        if (m_initialised && !hardReset)
        {
            return;
        }

        if (m_shipData == null)
        {
            // With no data the manager stays uninitialised, so a later call retries, and Ships
            // keeps whatever it held.
            Log.Warning("We have NO Ship data! Please make sure there is some assigned to the ShipManager object.");
            return;
        }

        // Ships and m_ships are the same list; clearing it first keeps one model per data entry,
        // so m_ships[i] matches m_shipData[i].
        Ships.Clear();
        foreach (ShipModelData data in m_shipData)
        {
            ShipModel shipModel = new ShipModel(data);
            m_ships.Add(shipModel);
        }

        m_initialised = true;
    }

    public void UpdateValuesFromPayload()
    {
        if (!m_initialised)
        {
            // we are not initialised!
            PopulateShipListFromData();
        }

        // Loops by m_shipData.Count while indexing m_ships, relying on the one-to-one order built
        // in PopulateShipListFromData.
        for (int i = 0; i < m_shipData.Count; i++)
        {
            m_ships[i].UpdateValuesFromPayload();
        }
    }


    /// <summary>
    /// Equips the default ship.
    /// </summary>
    /// <param name="equipDefaultSkin">If set to <c>true</c> we equip the default skin.</param>
    public void EquipDefaultShip(bool equipDefaultSkin = false)
    {
        // Walks ships in list order and stops at the first one EquipShip accepts. isReload true
        // lets the already current ship be equipped again, so the first unlocked ship with a valid
        // type wins. Example: if ships 0 and 1 are locked and ship 2 is unlocked, ship 2 becomes
        // current.
        foreach (var ship in Ships)
        {
            if (EquipShip(ship, true))
            {
                if (equipDefaultSkin)
                {
                    EquipDefaultShipSkin(ship);
                }

                break;
            }
            else
            {
                continue;
            }
        }

        // If no ship was accepted, CurrentShipIndex is left as before, so this reads whichever
        // ship was current.
        if (CurrentShip == null)
        {
            Log.Warning("No ships unlocked to set as default, Check that the manager is populated");

            return;
        }
    }

    /// <summary>
    /// Equips the default ship skin.
    /// </summary>
    /// <param name="ship">Ship.</param>
    public void EquipDefaultShipSkin(ShipModel ship)
    {
        // CanEquipSkin and EquipSkin work on CurrentShip, not on the ship passed in: the skin list
        // comes from ship, while the equip goes to the current ship. EquipDefaultShip calls this
        // right after making ship current.
        List<Skin> skins = ship.Skins;

        foreach (Skin skin in skins)
        {
            // CanEquipSkin rejects the type already equipped, so this lands on the first skin of a
            // different, non-None type; it takes effect only if SkinManager also accepts it inside
            // EquipSkin.
            if (CanEquipSkin(skin))
            {
                EquipSkin(skin);
                break;
            }
        }
    }

    /// <summary>
    /// Equips the given ship.
    /// </summary>
    /// <param name="newShip">New ship.</param>
    public bool EquipShip(ShipModel newShip, bool isReload = false)
    {
        // Validation comes first; on failure nothing changes and nothing is saved.
        if (CanEquipShip(newShip, isReload))
        {
            // Captured before CurrentShipIndex moves, since CurrentShip reads through the index.
            ShipModel oldShip = CurrentShip;
            CurrentShipIndex = m_ships.FindIndex(x => x == newShip);

            Skin oldSkin = null;
            if (oldShip != null)
            {
                oldSkin = oldShip.CurrentSkin;
            }

            // Modifiers are removed only when an old skin existed, but the new skin's modifier is
            // always added below, so newShip.CurrentSkin must be set before a ship is equipped.
            if (oldSkin != null)
            {
                ModManager.RemoveModifiers();
            }

            // SkinManager is told both the outgoing and incoming skin; oldSkin is null when the
            // previous ship had no current skin.
            SkinManager.Instance.OnShipChanged(oldSkin, newShip.CurrentSkin);

            ModManager.AddModifier(newShip.CurrentSkin.Modifier);

            // Saved after the index change, so the written CurrentShip entry names the new ship.
            UpdateProfile();
            return true;
        }

        return false;
    }


    /// <summary>
    /// Determines whether this skin is newly unlocked in the current ship.
    /// </summary>

    public bool IsNewlyUnlocked(Skin skin)
    {
        // Checks the current ship only; a skin of another ship reads as not new.
        if (CurrentShip.NewlyUnlockedSkins.Contains(skin))
            return true;

        return false;
    }

    /// <summary>
    /// Marks a skin as newly unlocked
    /// </summary>
    /// <param name="newUnlock">If set to <c>true</c> new unlock.</param>
    public void SetNewlyUnlocked(Skin skin, bool newUnlock)
    {
        // Either branch leaves the list without duplicates; the profile is saved even when nothing
        // changed.
        if (newUnlock)
        {
            // Add to newly unlocked list if it is not there already.
            if (!CurrentShip.NewlyUnlockedSkins.Contains(skin))
                CurrentShip.NewlyUnlockedSkins.Add(skin);
        }
        else
        {
            // Remove from newly unlock list.
            if (CurrentShip.NewlyUnlockedSkins.Contains(skin))
                CurrentShip.NewlyUnlockedSkins.Remove(skin);
        }

        UpdateProfile();
    }

    /// <summary>
    /// Determines whether the specified skin is currently equipped.
    /// </summary>
    /// <param name="skin">Skin.</param>
    public bool IsEquipped(Skin skin)
    {
        if (skin == null || CurrentShip == null)
            return false;

        // Compares the skins' Data rather than the Skin objects, so two Skin instances sharing one
        // SkinData count as the same skin.
        return (CurrentShip.CurrentSkin.Data == skin.Data);
    }

    /// <summary>
    /// Preview the current Skin
    /// </summary>
    /// <returns><c>true</c>, if skin was previewed, <c>false</c> otherwise.</returns>
    public bool PreviewSkin(Skin previewSkin)
    {
        // Only delegates; the equipped skin and modifiers stay as they are, and
        // RestoreEquippedSkin hands SkinManager the real current skin back.
        return SkinManager.Instance.PreviewSkin(previewSkin);
    }

    /// <summary>
    /// Equips the given skin on the player ship.
    /// </summary>
    /// <param name="newSkin">New skin.</param>
    public bool EquipSkin(Skin newSkin)
    {
        // && short-circuits, so SkinManager is asked only after validation passes; if SkinManager
        // refuses, modifiers and CurrentSkin stay as they were.
        if (CanEquipSkin(newSkin) && SkinManager.Instance.EquipSkin(CurrentShip.CurrentSkin, newSkin))
        {
            // Old modifiers go before the new skin's is added, and CurrentSkin changes only after
            // both.
            ModManager.RemoveModifiers();
            ModManager.AddModifier(newSkin.Modifier);

            CurrentShip.CurrentSkin = newSkin;

            UpdateProfile();
            return true;
        }

        return false;
    }

    public void RestoreEquippedSkin()
    {
        SkinManager.Instance.RestoreEquippedSkin(CurrentShip.CurrentSkin);
    }

    /// <summary>
    /// Returns whether or not this ship can be equipped.
    /// </summary>
    public bool CanEquipShip(ShipModel newShip, bool isReload = false)
    {
        // Checks run in order: null, locked, None type, then same type as the current ship. Only
        // the last is skipped when isReload is true, which EquipDefaultShip and LoadFromJSON pass
        // so the current ship can be equipped again.
        if (newShip == null)
        {
            Log.Debug("Cannot equip ship! ship is null!");
            return false;
        }

        if (!newShip.Unlocked)
        {
            Log.Warning("Cannot equip ship! Ship is not unlocked! name: " + newShip.Name);
            return false;
        }

        if (newShip.Type == ShipType.None)
        {
            Log.Debug("Cannot equip ship! Ship is not a valid type! type: " + newShip.Type.ToString());
            return false;
        }

        if (!isReload && CurrentShip != null && CurrentShip.Type == newShip.Type)
        {
            Log.Debug("Cannot equip ship! This ship type is already equipped! type: " + CurrentShip.Type.ToString());
            return false;
        }

        return true;
    }

    public bool CanEquipSkin(Skin newSkin)
    {
        // Accepts a skin only when it is non-null, not of type None, a current ship exists, and
        // its type differs from the current ship's equipped skin. It does not check which ship
        // owns the skin or whether the skin is unlocked.
        if (newSkin == null)
        {
            Log.Debug("Cannot equip skin! skin is null!");
            return false;
        }

        if (newSkin.Type == ShipSkinType.None)
        {
            Log.Debug("Cannot equip skin! Skin is not a valid type! type: " + newSkin.Type.ToString());
            return false;
        }

        if (CurrentShip == null)
        {
            Log.Debug("Cannot equip skin! SelectedShip is null!");
            return false;
        }

        if (CurrentShip.CurrentSkin != null && CurrentShip.CurrentSkin.Type == newSkin.Type)
        {
            Log.Debug("Cannot equip skin! This skin type is already equipped!");
            return false;
        }

        return true;
    }

    public ShipModel GetShipByEnum(ShipType type)
    {
        // Linear search in list order; returns the first ship of that type, or null after a debug
        // log.
        foreach (var ship in Ships)
        {
            if (ship.Type == type)
                return ship;
        }

        Log.Debug("Cannot find ship by enum! type: " + type.ToString());
        return null;
    }

    public Skin CreateShipSkinMissionReward(int shipID)
    {
        // shipID is a position in Ships, not a ShipType value.
        if (shipID < 0 || shipID >= ShipManager.Instance.Ships.Count)
        {
            Log.Debug("Invalid shipID: " + shipID);
            return null;
        }

        if (ShipManager.Instance.Ships[shipID] == null)
        {
            Log.Debug("Invalid shipID: " + shipID);
            return null;
        }

        List<Skin> pool = ShipManager.Instance.Ships[shipID].GetSkinsFromPool(SkinPool.Mission, true);
        if (pool == null || pool.Count == 0)
        {
            Log.Debug("Invalid pool: " + SkinPool.Mission);
            return null;
        }

        // The int overload of Random.Range excludes the maximum, so a pool of 3 yields index 0, 1
        // or 2.
        int skinIndex = UnityEngine.Random.Range(0, pool.Count);
        Skin skin = pool[skinIndex];

        if (skin == null)
        {
            Log.Debug("Could not find skin: " + skinIndex);
            return null;
        }

        return skin;
    }

    public List<Skin> GetSkinsFromReward(string jsonData, int version)
    {
        // Returns the Skin objects the payload marks unlocked without changing any state; unknown
        // ships or skin types are skipped, and an unreadable payload returns null rather than an
        // empty list.
        ConvertedShipData data = ReadRawShipData(jsonData, version);
        if (data == null)
        {
            Log.Debug("Cannot award ships! Could not read json data! data: " + jsonData);
            return null;
        }

        List<Skin> toAwardSkins = new List<Skin>();

        foreach (var shipData in data.Data)
        {
            var ship = GetShipByEnum(shipData.Type);
            if (ship == null)
                continue;

            foreach (var skinData in shipData.Skins)
            {
                if (skinData.Unlocked)
                {
                    var skin = ship.GetSkinByEnum(skinData.Type);
                    if (skin != null)
                        toAwardSkins.Add(skin);
                }
            }
        }

        return toAwardSkins;
    }

    public void AwardShips(string jsonData, int version)
    {
        ConvertedShipData data = ReadRawShipData(jsonData, version);
        if (data == null)
        {
            Log.Debug("Cannot award ships! Could not read json data! data: " + jsonData);
            return;
        }

        // Only unlocks: ships marked false in the data keep their state, and skin entries are
        // ignored here.
        foreach (var shipData in data.Data)
        {
            if (shipData.Unlocked)
            {
                ShipModel shipModel = GetShipByEnum(shipData.Type);

                if (shipModel != null)
                {
                    shipModel.Unlocked = true;
                }
            }
        }

        UpdateProfile();
    }

    public void AwardSkins(string jsonData, int version, string source = "", bool skipAnalytics = false)
    {
        ConvertedShipData data = ReadRawShipData(jsonData, version);
        if (data == null)
        {
            Log.Debug("Cannot award skins! Could not read json data! data: " + jsonData);
            return;
        }

        // Each skin marked unlocked goes through ShipModel.UnlockSkin with source and
        // skipAnalytics passed on; nothing is locked again and ship unlock state is left alone.
        foreach (var shipData in data.Data)
        {
            var ship = GetShipByEnum(shipData.Type);
            if (ship == null)
                continue;

            foreach (var skinData in shipData.Skins)
            {
                if (skinData.Unlocked)
                {
                    var skin = ship.GetSkinByEnum(skinData.Type);
                    if (skin != null)
                        ship.UnlockSkin(skin, source, skipAnalytics);
                }
            }
        }

        UpdateProfile();
    }

    public SkinData GetShipGift()
    {
        // Scans ships in list order and each ship's skins in order, returning the Data of the
        // first Gift-pool skin, or null when none is in that pool.
        for (int shipIdx = 0; shipIdx < Ships.Count; ++shipIdx)
        {
            List<Skin> skins = Ships[shipIdx].Skins;
            for (int skinIdx = 0; skinIdx < skins.Count; ++skinIdx)
            {
                if (skins[skinIdx].Pool == SkinPool.Gift)
                {
                    return skins[skinIdx].Data;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reads the raw ship data from a json string. Useful for awarding the raw data.
    /// </summary>
    /// <returns>The raw ship data.</returns>
    /// <param name="jsonData">Json data.</param>
    private ConvertedShipData ReadRawShipData(string jsonData, int version)
    {
        // The literal "0" is rejected the same way as an empty payload.
        if (string.IsNullOrEmpty(jsonData) || jsonData == "0")
        {
            Log.Warning("Cannot award Ship! JSON data is invalid!");
            return null;
        }

        // Turn to JSON file.
        object newShipData = JSON.Deserialise(jsonData);
        if (newShipData == null)
        {
            Log.Warning("Cannot award ship from JSON! Unable to deserialise JSON! json:" + jsonData);
            return null;
        }

        ConvertedShipData convertedData = new ConvertedShipData();

        // The top level must be a JSON object: one key per ship type name, plus an optional
        // CurrentShipKey entry holding the equipped ship's type name as a string.
        Dictionary<string, object> shipsDic = newShipData as Dictionary<string, object>;
        if (shipsDic == null)
        {
            Log.Warning("Cannot award ship from JSON! Unable to deserialise JSON! json:" + jsonData);
            return null;
        }

        foreach (var shipEntry in shipsDic)
        {
            if (shipEntry.Key == CurrentShipKey)
            {
                convertedData.CurrentShip = ShipTypes.Convert(shipEntry.Value as string);
                continue;
            }

            ShipInfo info = new ShipInfo();
            info.Type = ShipTypes.Convert(shipEntry.Key);

            // Each ship's value is an object with U for unlocked, CurrentSkin as a skin type name,
            // Skins mapping skin type names to objects with U, and NewSkins as a list of skin type
            // names; a missing U reads as false and a missing CurrentSkin as None.
            Dictionary<string, object> shipData = shipEntry.Value as Dictionary<string, object>;
            info.Unlocked = GetBoolFromData(shipData, IsUnlockedKey);
            info.CurrentSkin = GetSkinTypeFromData(shipData, CurrentSkinKey);

            // Handle skins
            if (shipData.ContainsKey(SkinsListKey))
            {
                Dictionary<string, object> skins = shipData[SkinsListKey] as Dictionary<string, object>;
                foreach (var skinEntry in skins)
                {
                    SkinInfo skinInfo = new SkinInfo();
                    skinInfo.Type = ShipSkinTypes.Convert(skinEntry.Key);

                    // Try and get the Unlocked param
                    Dictionary<string, object> skinData = skinEntry.Value as Dictionary<string, object>;
                    skinInfo.Unlocked = GetBoolFromData(skinData, IsUnlockedKey);

                    // Add it to the skins in the shipinfo
                    info.Skins.Add(skinInfo);
                }
            }

            // Handle new skins
            if (shipData.ContainsKey(NewSkinsListKey))
            {
                List<object> newSkins = shipData[NewSkinsListKey] as List<object>;
                foreach (var newSkin in newSkins)
                {
                    // Get newly unlocked data from the payload.
                    ShipSkinType newShipSkinType = ShipSkinTypes.Convert(newSkin as string);
                    // Names that convert to None are dropped from NewSkins, while Skins entries
                    // are kept even when their type converts to None.
                    if (newShipSkinType != ShipSkinType.None)
                        info.NewlyUnlockedSkins.Add(newShipSkinType);
                }
            }

            convertedData.Data.Add(info);
        }

        return convertedData;
    }

    /// <summary>
    /// Converts the current ship data to a json string. Useful for saving the users progress.
    /// </summary>
    public string ConvertToJSON()
    {
        // Convert to JSON
        Dictionary<string, object> shipsJSON = new Dictionary<string, object>();

        // Make sure we have a valid ship to save.
        if (CurrentShip == null)
        {
            // EquipDefaultShip ends in UpdateProfile, which calls back into this method; that
            // inner call finds a current ship and returns, and this call then builds the JSON
            // again.
            EquipDefaultShip(false);
        }
        shipsJSON.Add(CurrentShipKey, ShipManager.Instance.CurrentShip.Type);

        foreach (var ship in Ships)
        {
            if (ship == null)
                continue;

            // Output shape matches what ReadRawShipData reads: per ship U, CurrentSkin, NewSkins
            // and Skins, keyed by the ship type name.
            Dictionary<string, object> shipJSON = new Dictionary<string, object>();
            shipJSON.Add(IsUnlockedKey, ship.Unlocked);
            // A ship with no skin saves the name of ShipSkinType.None, which LoadFromJSON skips
            // when restoring CurrentSkin.
            shipJSON.Add(CurrentSkinKey, ship.CurrentSkin != null ? ship.CurrentSkin.Type.ToString() : ShipSkinType.None.ToString());

            // Add a new skin list
            List<string> newlyUnlockedSkins = new List<string>(ship.NewlyUnlockedSkins.Count);
            foreach (var skin in ship.NewlyUnlockedSkins)
            {
                if (skin != null)
                    newlyUnlockedSkins.Add(skin.Type.ToString());
            }
            shipJSON.Add(NewSkinsListKey, newlyUnlockedSkins);

            // Handle Skins
            Dictionary<string, object> skinsJSON = new Dictionary<string, object>();
            foreach (var skin in ship.Skins)
            {
                if (skin == null)
                    continue;

                Dictionary<string, object> skinJSON = new Dictionary<string, object>();
                skinJSON.Add(IsUnlockedKey, skin.Unlocked);

                // Dictionary.Add throws on a repeated key, so skin types within a ship, and ship
                // types across Ships, must be unique.
                skinsJSON.Add(skin.Type.ToString(), skinJSON);
            }
            shipJSON.Add(SkinsListKey, skinsJSON);

            // Add the ship json to the ship
            shipsJSON.Add(ship.Type.ToString(), shipJSON);
        }

        // Convert to string
        string json = JSON.Serialise(shipsJSON);

        Log.Debug("SAVING SHIP JSON: " + json);

        return json;
    }

    /// <summary>
    /// Keeps the profile's copy of the ships current; the profile's next save writes it.
    /// </summary>
    private void UpdateProfile()
    {
        // Rebuilds the whole JSON on each call, so every equip, unlock or newly-unlocked change
        // serialises all ships.
        Profile.PlayerProfile.ShipData = ConvertToJSON();
    }

    public void LoadFromJSON(string json)
    {
        // Populate manager with our settings.
        PopulateShipListFromData();

        // Applies saved data onto the existing models: ships and skins named in the JSON take its
        // values, while ships absent from it keep their current state. The payload is always read
        // as version 1.
        Log.Debug("LOADING FROM SHIP JSON: " + json);

        ConvertedShipData data = ReadRawShipData(json, 1);
        if (data == null)
        {
            Log.Debug("Cannot load ship info from profile! Unable to convert raw json! json: " + json);
            return;
        }

        foreach (var shipData in data.Data)
        {
            ShipModel ship = GetShipByEnum(shipData.Type);
            if (ship == null)
            {
                Log.Debug("Could not find ship! type: " + shipData.Type.ToString());
                continue;
            }

            // Plain assignment, unlike AwardShips, so a saved false locks the ship again.
            ship.Unlocked = shipData.Unlocked;

            // Handle skins
            foreach (var skinData in shipData.Skins)
            {
                Skin skin = ship.GetSkinByEnum(skinData.Type);
                if (skin == null)
                {
                    Log.Debug("Could not find skin! type: " + skinData.Type.ToString());
                    continue;
                }

                skin.Unlocked = skinData.Unlocked;
            }

            // Set skin
            Skin currentSkin = ship.GetSkinByEnum(shipData.CurrentSkin);
            // A None or unknown saved skin leaves the model's current skin untouched.
            if (currentSkin != null && currentSkin.Type != ShipSkinType.None)
                ship.CurrentSkin = currentSkin;

            // Set newly unlocked skins
            ship.NewlyUnlockedSkins = new List<Skin>();
            foreach (var newShipSkinType in shipData.NewlyUnlockedSkins)
            {
                Skin newlyUnlockedSkin = ship.GetSkinByEnum(newShipSkinType);
                if (newlyUnlockedSkin != null)
                    ship.NewlyUnlockedSkins.Add(newlyUnlockedSkin);
            }
        }

        // Equip ship
        ShipModel equippedShip = GetShipByEnum(data.CurrentShip);
        // CurrentSkin was set directly above without touching modifiers; this equip applies the
        // equipped ship's skin modifier and saves. If the saved ship is missing, locked or of type
        // None, the first equippable ship is used instead.
        if (!EquipShip(equippedShip, true))
        {
            // Re equip default
            EquipDefaultShip();
        }

        foreach (var ship in Ships)
        {
            Log.Debug(ship.ToString());
        }
    }

    public void LoadFromPrivateUserState(object state)
    {
        if (state == null)
            Log.Warning("Cannot update Ships/Skins from Private User State!");

        // A null or non-string state becomes a null json; LoadFromJSON then only populates the
        // list, logs and returns without changing ship state.
        string json = state as string;
        LoadFromJSON(json);
    }

    public string CreateSkinRewardJSON(SkinData skinData, bool unlock = true)
    {
        // Builds the smallest payload AwardSkins accepts for one skin: the ship type name mapping
        // to Skins, then the skin type name, then U set to unlock. With no ship-level U,
        // ReadRawShipData reads the ship as locked, so AwardShips would not unlock it from this
        // JSON. An empty return, for null skinData or no owning ship, is rejected by
        // ReadRawShipData.
        if (skinData == null)
            return string.Empty;

        ShipModel linkedShip = null;
        Skin linkedSkin = null;

        foreach (var ship in Ships)
        {
            if (ship == null) continue;

            foreach (var skin in ship.Skins)
            {
                if (skin == null) continue;
                if (skin.Data == null) continue;

                // The first ship owning a skin with this SkinData wins; both loops stop there.
                if (skin.Data == skinData)
                {
                    linkedShip = ship;
                    linkedSkin = skin;
                    break;
                }
            }

            if (linkedShip != null)
                break;
        }

        if (linkedShip == null)
            return string.Empty;

        // Convert to JSON
        Dictionary<string, object> shipsJSON = new Dictionary<string, object>();


        Dictionary<string, object> shipJSON = new Dictionary<string, object>();


        Dictionary<string, object> skinsJSON = new Dictionary<string, object>();
        Dictionary<string, object> skinJSON = new Dictionary<string, object>();
        skinJSON.Add(IsUnlockedKey, unlock);
        skinsJSON.Add(skinData.Type.ToString(), skinJSON);

        shipJSON.Add(SkinsListKey, skinsJSON);

        shipsJSON.Add(linkedShip.Type.ToString(), shipJSON);

        // Convert to string
        string json = JSON.Serialise(shipsJSON);

        return json;
    }

    ShipType GetShipTypeFromData(Dictionary<string, object> data, string key)
    {
        string stringValue = string.Empty;
        // Returns None unless the key holds a non-empty string, which ShipTypes.Convert then maps.
        if (data.TryGetTypedValue(key, string.Empty, out stringValue))
        {
            if (!String.IsNullOrEmpty(stringValue))
            {
                return ShipTypes.Convert(stringValue);
            }
        }

        return ShipType.None;
    }

    ShipSkinType GetSkinTypeFromData(Dictionary<string, object> data, string key)
    {
        string stringValue = string.Empty;
        // Returns None unless the key holds a non-empty string, which ShipSkinTypes.Convert then
        // maps.
        if (data.TryGetTypedValue(key, string.Empty, out stringValue))
        {
            if (!String.IsNullOrEmpty(stringValue))
            {
                return ShipSkinTypes.Convert(stringValue);
            }
        }

        return ShipSkinType.None;
    }

    bool GetBoolFromData(Dictionary<string, object> data, string key)
    {
        // A missing dictionary or key reads as false; a present value is unboxed as bool, so the
        // JSON must store U as true or false.
        if (data == null)
            return false;

        if (data.ContainsKey(key))
            return (bool)data[key];

        return false;
    }

    //############## ships

    private const string CurrentShipKey = "CurrentShip";
    /// <summary>
    /// Short key used for every unlocked flag, on ships and skins alike.
    /// </summary>
    private const string IsUnlockedKey = "U";

    private const string CurrentSkinKey = "CurrentSkin";
    private const string SkinsListKey = "Skins";

    private const string NewSkinsListKey = "NewSkins";



    /// <summary>
    /// Parsed payload held between the JSON dictionaries and the ShipModel objects, applied to
    /// models by type afterwards.
    /// </summary>
    private class ConvertedShipData
    {
        public ShipType CurrentShip;
        public List<ShipInfo> Data = new List<ShipInfo>();
    }

    /// <summary>
    /// One ship's parsed entry; both skin lists start empty, so callers can iterate them even when
    /// the payload had no Skins or NewSkins.
    /// </summary>
    private class ShipInfo
    {
        public bool Unlocked;
        public ShipType Type;
        public ShipSkinType CurrentSkin;

        public List<SkinInfo> Skins = new List<SkinInfo>();

        public List<ShipSkinType> NewlyUnlockedSkins = new List<ShipSkinType>();
    }

    private class SkinInfo
    {
        public bool Unlocked;
        public ShipSkinType Type;
    }

}
