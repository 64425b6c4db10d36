/*
 * Singleton that loads the item configs once and changes the item counts stored in the current
 * user profile. Init loads the config table, using an empty array if loading returns null, and
 * reads item IDs and a fuel limit from HSwitchManager with defaults. ChangeItemCount adds to a
 * count, clamps it at zero, removes emptied entries, raises OnItemChange and can save. AddItems
 * spreads a reward bundle over currency, experience, honor, items and cars, converts enough car
 * pieces into a car, and commits the profile once at the end when asked.
 */
using System;
using System.Collections.Generic;

public class ItemManager 
{
	public event Action OnItemChange;
	
	public const int LEAGUETICKETID = 40050001;
	public const int NitroID = 40010001;
	
	public const int ENGINE_UNIT_ID = 40080001;
	public const int FUEL_UNIT_ID = 40080002;
	public const int WHEEL_UNIT_ID = 40080003;
	
	/// <summary>
	/// Built by the static initializer. Only during that first construction does the constructor
	/// see m_instance as null; any later new ItemManager() logs an error and skips Init.
	/// </summary>
	private static ItemManager m_instance = new ItemManager();
	private ItemConfig[] m_configs;
	
	private int m_fuelItemId;
	private int	m_nitroItemId;
	private float m_max_extra_fuel;
	private int m_refeed_fuel_id;
	
	public ItemManager() 
	{
		if( m_instance != null ) 
		{
			HDebug.LogError ( "Please Call instance to get ItemManager" );
			return;
		}
		Init();
	}
	
	public static ItemManager Instance 
	{
		get {
			return m_instance;
		}
	}
	
	/// <summary>
	/// Read on each access rather than cached, so counts always come from the profile
	/// UserProfilePersistence holds at that moment.
	/// </summary>
	private UserProfile m_userProfile {
		get {
			return UserProfilePersistence.Instance.UserProfile;	
		}
	}
	
	private void Init() 
	{
		// A null result becomes an empty array, so the lookup loops need no null check.
		m_configs = Resourcer.LoadConfig<ItemConfig>("Data/ItemConfig");
		if( m_configs == null ) {
			m_configs = new ItemConfig[0];
		}
		// Each setting takes its default when HSwitchManager has no value for it.
		m_fuelItemId = HSwitchManager.GetOrDefault ( "itemID_fuel", 3 );
		m_nitroItemId = HSwitchManager.GetOrDefault ( "itemID_nitro", 3 );
		m_max_extra_fuel = HSwitchManager.GetOrDefault ( "max_extra_fuel", 30 );
		m_refeed_fuel_id = HSwitchManager.GetOrDefault ( "refeed_fuel_id", 40060001 );
	}

	public void SaveProfile()
	{
		UserProfilePersistence.Instance.CommitProfile( false );
	}
	
	/// <summary>
	/// Gives the rewards.
	/// </summary>
	/// <returns>if has rewards </returns>
	/// <param name="rewards">Rewards.</param>
	/// <param name="moneyFlowReason">dmoney逻辑 ，byte 格式:commoncur_change_task;engine_item_buy_type</param>
	/// <param name="itemFlowReason">ditem逻辑， byte 格式:item_change_task;engine_item_use_type </param>
	public bool AddItems(FreeGiftResource rewards, DlogMoneyFlowReason moneyFlowReason = DlogMoneyFlowReason.None,DlogItemFlowReason itemFlowReason = DlogItemFlowReason.None ,bool isSave = true)
	{
		// Returns true if any part of the bundle was applied. A null bundle returns false and
		// saves nothing.
		if( rewards == null) {
			return false;
		}
		bool result = false;
		if( rewards.coin > 0 ) {
			result = true;
			CurrencyManager.Instance.AddCoin( rewards.coin, false, true );
			if( moneyFlowReason != DlogMoneyFlowReason.None )
			{
				// A money flow is logged only when a reason is given. It runs after the add, so
				// the reported balance already includes the reward.
				HSDKManager.DlogMoneyFlow( ExpManager.Instance.GetPlayerLevel(),(int)EMoneyType.Coin,rewards.coin, CurrencyManager.Instance.GetCoin(), 0,(int)moneyFlowReason,0,string.Empty);
			}
		}
		if( rewards.diamond > 0 ) {
			result = true;
			CurrencyManager.Instance.AddDiamond( rewards.diamond, false, true );
			if( moneyFlowReason != DlogMoneyFlowReason.None )
			{
				HSDKManager.DlogMoneyFlow( ExpManager.Instance.GetPlayerLevel(),(int)EMoneyType.Diamond,rewards.diamond, CurrencyManager.Instance.GetDiamond(), 0,(int)moneyFlowReason,0,string.Empty);
			}
		}
		if( rewards.power > 0 ) {
			result = true;
			CurrencyManager.Instance.AddStrength( rewards.power , false, true );
		}
		if( rewards.exp > 0 ) {
			result = true;
			ExpManager.Instance.AddPlayerExp( rewards.exp , false, true );
		}
		if( rewards.honor > 0 ) {
			result = true;
			// ChangeHonor is told not to commit the profile, but it still uploads the honor delta
			// to the server.
			LadderManager.Instance.ChangeHonor( rewards.honor, null , false );
		}
		if( rewards.items != null && rewards.items.Length > 0 ) {
			result = true;
			for( int i = 0; i < rewards.items.Length; i ++ ) {
				// Counts are changed without saving, so the profile is written once at the end.
				Instance.ChangeItemCount( rewards.items[ i ].id, rewards.items[ i ].num, false );
				if( itemFlowReason != DlogItemFlowReason.None )
				{
					int itemId = rewards.items[ i ].id;
					HSDKManager.DlogItemFlow(6,itemId,Instance.GetItemCount(itemId),rewards.items[ i ].num,(int)itemFlowReason,0,0,string.Empty);
				}
				ItemConfig config = GetItemConfig( rewards.items[ i ].id );
				if( config != null )
				{
					// When a piece brings its count up to the car's pieceCount and the car is not
					// yet owned, the pieces are spent and the car is granted. Example: pieceCount
					// 10, held 7, reward 3 gives 10, so 10 are removed and the car is given.
					if(config.Type == (int)ItemType.Piece)
					{
						CarConfig carConfig = CarConfigManager.Instance.GetCarInfoByPieceID( config.ID );
						if( carConfig != null && GetItemCount( config.ID ) >= carConfig.pieceCount && !CarConfigManager.Instance.HasCar( carConfig.IntID ) )
						{
							ChangeItemCount( config.ID, -carConfig.pieceCount, false );
							PlayerItemValidator.GiveCar( carConfig.StringID, true );
							HUIManager.Instance.ShowShareGetCarPanel( carConfig.IntID, null );
						}
					}
				}
			}
		}
		
		if(rewards.cars != null && rewards.cars.Length > 0)
		{
			result = true;
			// Car rewards force a save even when the caller passed isSave false.
			isSave = true;
			for( int i = 0; i < rewards.cars.Length; i++ ) 
			{
				string strId = CarConfigManager.Instance.GetStrId( rewards.cars[ i ].id );
				// GiveCar runs only when CheckHasCarAndExchange returns false.
				if(!CarConfigManager.Instance.CheckHasCarAndExchange( strId, true ))
				{
					PlayerItemValidator.GiveCar( strId, true );
				}
			}
		}
		if( isSave ) {
			Instance.SaveProfile();
		} 
		return result;
	}

	public int FuelItemId {
		get { return m_fuelItemId; }
	}

	public int NitroItemId {
		get { return m_nitroItemId; }
	}

	public int RefeedFuelId {
		get { return m_refeed_fuel_id; }
	}

	public int GetFuelItemCount() {
		return GetItemCount( m_fuelItemId );
	}

	public int GetNitroItemCount() {
		return GetItemCount( m_nitroItemId );
	}
	
	/// <summary>
	/// Linear search over the loaded configs. An unknown ID logs an error and returns null.
	/// </summary>
	public ItemConfig GetItemConfig( int id ) 
	{
		for( int i = 0; i < m_configs.Length; i ++ ) 
		{
			if( m_configs[ i ].ID == id ) 
			{
				return m_configs[ i ];	
			}
		}
		HDebug.LogError ( string.Format ( "ItemConfig can not found id : {0}", id ) );
		return null;
	}
	
	/// <summary>
	/// A missing entry counts as 0, which matches ChangeItemCount removing entries that reach zero.
	/// </summary>
	public int GetItemCount( int id ) {
		ItemProfileData item = m_userProfile.Items.Find( a => a.ID == id );
		if( item == null ) {
			return 0;
		}
		return item.Count;
	}

	public List<ItemConfig> GetItemsByType( int type )
	{
		List<ItemConfig> result = new List<ItemConfig>();
		for( int i = 0; i < m_configs.Length; i ++ ) 
		{
			if( m_configs[ i ].Type == type ) 
			{
				result.Add( m_configs[ i ] );	
			}
		}
		return result;
	}
	
	/// <summary>
	/// save user profile
	/// </summary>
	/// <param name="item">Item Id and count</param>
	/// <param name="isSave">Whether to save the profile.</param>
	public void AddItemCount( ItemProfileData item, bool isSave )
	{
		ChangeItemCount( item.ID, item.Count, isSave );
	}
	
	/// <summary>
	/// save user profile
	/// </summary>
	/// <param name="id">Item Id</param>
	/// <param name="changeNumber">Change count value, can be negative</param>
	public void ChangeItemCount( int id, int changeNumber, bool isSaveProfile = false )
	{
		// A negative change on an unheld ID logs an error and returns without raising
		// OnItemChange; a zero change on an unheld ID adds an entry with count 0. An existing
		// count is clamped at 0 and the entry is removed at 0. Example: count 2 with change -5
		// logs an error, becomes 0 and is removed.
		List<ItemProfileData> items = m_userProfile.Items;
		
		ItemProfileData item = items.Find( a => a.ID == id );
		if( item == null ) {
			if( changeNumber < 0 ) {
				HDebug.LogError("Item count can not below 0");
				return;
			}
			items.Add( new ItemProfileData() {
				ID = id,
				Count = changeNumber
			} );
		} else {
			item.Count += changeNumber;
			if( item.Count < 0 ) {
				item.Count = 0;
				HDebug.LogError("Item count can not below 0");
			}
			if( item.Count == 0 ) {
				items.Remove(  item);
			}
		}
		if( OnItemChange != null ) {
			OnItemChange();
		}
		if( isSaveProfile ) {
			SaveProfile();
		}
	}
}
