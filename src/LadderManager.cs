/*
 * Singleton holding the ladder phase configs, race AI rows, the player's ladder state and the shop
 * list, and wrapping the server calls for them. InitConfig loads the phase configs, sorted by
 * phase, and the AI rows once. Server replies are stored in MyInfo, StartInfo, EndInfo or
 * m_commodityList. Every update of MyInfo goes through InitServerData, which raises
 * OnLadderInfoChange. Honor changes are recorded in the profile's HonorData first and then
 * uploaded by SendDeltasResString; SendGetInfo also runs that upload before fetching ladder info.
 */
using System;
using System.Collections.Generic;

public class LadderManager
{
	
	public event Action OnLadderInfoChange;
	/// <summary>
	/// Same static-instance pattern as ItemManager: a second construction logs an error and skips
	/// InitConfig.
	/// </summary>
	private static LadderManager m_instance = new LadderManager();
	
	public const int OPENLEVEL = 3;
	
	private List<LadderConfig> m_configs;
	public SceneAIData[] m_raceaiData;

	/// <summary>
	/// Null until the first server reply sets it; GetMedal, GetHonor and GetIntegral return 0 while
	/// it is null.
	/// </summary>
	public LadderDown MyInfo;
	
	public LadderStartDown StartInfo;
	
	public LadderEndDown EndInfo;
	
	public string CurrentAiCarId = string.Empty;

	//---商店数据---
	private List<LadderCommodityInfo> m_commodityList = new List<LadderCommodityInfo> ();

	public LadderManager() 
	{
		if( m_instance != null ) 
		{
			HDebug.LogError ( "Please Call instance to get QualifyingManager" );
			return;
		}
		InitConfig();
	}
	
	public static LadderManager Instance 
	{
		get {
			return m_instance;
		}
	}

	/// <summary>
	/// Gets the store info list.
	/// </summary>
	/// <value>The store info list.</value>
	public List<LadderCommodityInfo> CommodityList {
		get {
			return m_commodityList;
		}
	}

	/// <summary>
	/// Records the change locally and commits the profile, then uploads the pending honor deltas.
	/// MyInfo.honor is increased only when the upload succeeds, and callback receives the upload
	/// result.
	/// </summary>
	public void ChangeHonor( int number, Action<bool> callback = null,bool isCommitProfile = true )
	{
		UserProfilePersistence.Instance.UserProfile.HonorData.AddValue( number );
		UserProfilePersistence.Instance.CommitProfile( isCommitProfile );
		SendDeltasResString( isSuccees =>
		{
			if( isSuccees )
			{
				if( MyInfo != null )
				{
					MyInfo.honor += number;
				}
			}
			callback.SafeCall( isSuccees );
		});
	}
	
	private void InitConfig()
	{
		// If the table fails to load, m_configs stays null: GetConfig and GetConfigByIntegral then
		// return null, and GetAllConfig returns null.
		LadderConfig[] configs = Resourcer.LoadConfig<LadderConfig> ("Data/qualifyingConfig");
		if (configs == null) {
			m_configs = null;
		} else {
			m_configs = new List< LadderConfig>(configs);
			// Sorted by phase, which is the order GetConfigByIntegral scans.
			m_configs.Sort( (p1, p2) => 
				{                
					return p1.phase.CompareTo(p2.phase);
				}
			);
		}

		SceneAIData[] aiConfigs = Resourcer.LoadConfig<SceneAIData> ("Data/qualifyingRaceAIConfig");
		m_raceaiData = aiConfigs;
	}
	
	public LadderConfig GetConfig( int p_phase )
	{
		return m_configs == null ? null : m_configs.Find (  it => it.phase == p_phase );
	}
	
	public bool IsLadderOpen()
	{
		// The ladder is open only when the switch value is above 0; a missing switch defaults to
		// 0, meaning closed.
		bool isOpen = HSwitchManager.GetOrDefault ( "is_ladder_open", 0 ) > 0;
		return isOpen;
	}
	
	public bool CanOpen()
	{
		if( !IsLadderOpen() )
			return false;

        if (!CheckLevel())
            return false;

        return true;
	}
	
	/// <summary>
	/// 检查等级是否开放
	/// </summary>
	/// <returns></returns> true 等级可以开放 false 等级不开放
	public bool CheckLevel()
	{
		int level = ExpManager.Instance.GetPlayerLevel ();
		// Player levels of OPENLEVEL (3) and above pass.
		return level >= OPENLEVEL;
	}
	
	/// <summary>
	/// Returns the config just before the first one whose integral exceeds the value, the first
	/// config if even that one exceeds it, or the last config if none do. Example with integrals 0,
	/// 100 and 300: an input of 150 gives the 100 row, and 500 gives the 300 row.
	/// </summary>
	public LadderConfig GetConfigByIntegral( int integral )
	{
		if (m_configs != null) {
			for (int i = 0; i < m_configs.Count; i++) {
				if ((m_configs [i].integral) > integral) {
					int oldIndex = i-1;
					if( oldIndex < 0 ) {
						oldIndex = 0;
					}
					return m_configs [oldIndex];
				}
			}
			return m_configs[ m_configs.Count - 1 ];
		}
		return null;
	}
	
	public List<LadderConfig> GetAllConfig()
	{
		return m_configs;
	}
	
	public int GetMedal()
	{
		if( MyInfo != null )
		{
			return MyInfo.medal;
		}
		return 0;
	}
	
	public int GetHonor()
	{
		if( MyInfo != null )
		{
			return MyInfo.honor;
		}
		return 0;
	}
	
	public int GetIntegral()
	{
		if( MyInfo != null ) 
		{
			return MyInfo.integral;
		}
		return 0;
	}
	
	public List<SplineEnemyInfo> GetEnemyInfos( int p_aiIndex )
	{
		// Every row with the given AIIndex becomes one SplineEnemyInfo. Array.FindAll returns an
		// empty array when nothing matches, so an unmatched index gives an empty list.
		SceneAIData[] result = Array.FindAll ( m_raceaiData, it => it.AIIndex == p_aiIndex );
		
		if ( result == null )
		{
			return null;
		}

		List<SplineEnemyInfo> list = new List<SplineEnemyInfo>();

		for ( int i = 0; i < result.Length; ++i )
		{
			SplineEnemyInfo info = new SplineEnemyInfo();
			
			// The marker string means no fixed model. Any other name is looked up, and a missing
			// CarModel also leaves CustomModel null.
			if( result[i].CustomModel == "Random,probably" )
			{
				info.CustomModel = null;
			}
			else
			{
				CarModel cm = GameItemContainer.Instance.GetGameItem<CarModel>( result[i].CustomModel );
				info.CustomModel = cm == null ? null : cm.ModelPrefab;
			}
			info.CustomModelRange = result[ i ].RealCustomModelRange;
			info.CustomModelRangeWeight = result[ i ].RealCustomModelRangeWeight;
			info.GroupName = result[i].GroupName;
			info.GroupColor = result[i].RealGroupColor;
			info.CarId = result[ i ].CarId;
			info.Speed = result[i].Speed;
			info.Speed2 = result[i].Speed2;
			info.Acceleration = result[ i ].Acceleration;
			info.HoverFactor = result[i].HoverFactor;
			info.ObstructPassage = result[i].ObstructPassage;
			info.AvoidFrontalCollision = result[i].AvoidFrontalCollision;
			info.NumberOfLaneOccupations = result[i].NumberOfLaneOccupations;
			info.NumberOfNitros = result[i].NumberOfNitros;
			
			info.ActivateTrackBalance = result[i].ActivateTrackBalance;
			info.TrackBalanceDistance = result[i].TrackBalanceDistance;
			info.TrackBalanceDistance2 = result[i].TrackBalanceDistance2;
			info.TrackBalanceBuffFactor = result[i].TrackBalanceBuffFactor;
			info.TrackBalanceBuffFactor2 = result[i].TrackBalanceBuffFactor2;
			
			info.ActivateLapBalance = result[i].ActivateLapBalance;
			info.BalancedLapCount = result[i].BalancedLapCount;
			info.LapBalanceBuffFactor = result[i].LapBalanceBuffFactor;
			list.Add ( info );
		}
		
		return list;
	}

	public string GetLadderAiCarId( int p_aiIndex )
	{
		List<SplineEnemyInfo> list = GetEnemyInfos( p_aiIndex );
		if( list != null && list.Count > 0 )
		{
			// Only the first matching row is used. The index picked from its weights is applied to
			// CustomModelRange, so the two lists must line up entry for entry.
			List<int> weights = new List<int>( list[0].CustomModelRangeWeight );
			int rand = ListUtils.GetRamdomIndex( weights );
			string carId = list[ 0 ].CustomModelRange[ rand ];
			HDebug.Log("-----------ai carId-----------" + carId);
			return carId;
		}
		// Returns an empty string when no row matches the index.
		HDebug.LogError("qualifyingRaceAIConfig not find id:" + p_aiIndex);
		return string.Empty;
	}

	public void CheckDeltasHonor( Action<bool> callBack = null )
	{
		SendDeltasResString(callBack);
	}
	
	/// <summary>
	/// Uploads every locally recorded honor delta as JSON. On success, the server's version becomes
	/// MaxVersion, only deltas newer than it stay in the profile, and the profile is committed.
	/// Example: local versions 3, 4 and 5 with server version 4 keep only 5. The loading mask is
	/// hidden on both paths.
	/// </summary>
	public void SendDeltasResString( Action<bool> callBack )
	{
		HUIManager.Instance.ShowLoadingMask( true, true );
		CmdUp serverObject = new CmdUp( true );
		DeltasResString honorDeltas = new DeltasResString();
		honorDeltas.honor = UserProfilePersistence.Instance.UserProfile.HonorData.data;
		serverObject.Add("resString",LitJson.JsonMapper.ToJson( honorDeltas ));
		HClientManager.instance.SendByAuthenticate<DeltasResStringDown>( HClientManager.URL_DELTASDATA_SET_RES, serverObject, 
		    (isSuccess,data) => 
		{
			HUIManager.Instance.ShowLoadingMask( false, true );
			if( isSuccess && data.code == 0 && data.data != null )
			{
				UserProfilePersistence.Instance.UserProfile.HonorData.MaxVersion = data.data.honor.version;
				UserProfilePersistence.Instance.UserProfile.HonorData.data = UserProfilePersistence.Instance.UserProfile.HonorData.data.FindAll(
				    t=>t.version>data.data.honor.version );
				UserProfilePersistence.Instance.CommitProfile(false);
				callBack.SafeCall(true);
			}
			else
			{
				callBack.SafeCall(false);
			}
		} );
	}
	
	public void SendGetInfo( Action<bool> callBack )
	{
		// The honor upload runs first, and the info request is sent whether or not that upload
		// succeeded.
		CheckDeltasHonor((bool isSucceess) => 
		{

			HUIManager.Instance.ShowLoadingMask( true, true ); 
			CmdUp serverObject = new CmdUp( true );
			HClientManager.instance.SendByAuthenticate<LadderDown>( HClientManager.URL_LADDER_GET_DATA, serverObject, 
			    (isSuccess,data) => 
				{
					HUIManager.Instance.ShowLoadingMask( false, true );
					if( isSuccess && data.code == 0 ) 
					{
						InitServerData( data.data );
						callBack.SafeCall( true );
					}
					else 
					{
						callBack.SafeCall( false );
					}
				} );
		});

	}
	
	public void SendStartGame( Action<bool> callBack )
	{
		CmdUp serverObject = new CmdUp( true );
		HUIManager.Instance.ShowLoadingMask( true, true );
		HClientManager.instance.SendByAuthenticate<LadderStartDown>( HClientManager.URL_LADDER_START_GAME, serverObject, 
		    (isSuccess,data) => 
			{
				HUIManager.Instance.ShowLoadingMask( false, true );
				if( isSuccess && data.code == 0 ) 
				{
					// The start reply carries updated player data, which replaces MyInfo. On
					// failure, StartInfo is cleared.
					StartInfo = data.data;
					InitServerData( StartInfo.newUserData );
					callBack.SafeCall( true );
				}
				else 
				{
					StartInfo = null;
					callBack.SafeCall( false );
				}
			} );
	}

	public void SendEndGame( int time, Action<bool,int> callBack )
	{
		CmdUp serverObject = new CmdUp( true );
		serverObject.Add("time",time);
		HUIManager.Instance.ShowLoadingMask( true, true );
		HClientManager.instance.SendByAuthenticate<LadderEndDown>( HClientManager.URL_LADDER_END_GAME, serverObject, 
		    (isSuccess,data) => 
			{
				// A reply code of -4 triggers one retry with the same request, and the loading
				// mask stays up until the retry answers. The callback receives the success flag
				// and the final reply code.
				if ( isSuccess && data.code == 0 && data != null )
				{
					HUIManager.Instance.ShowLoadingMask( false, true );
					EndInfo = data.data;
					InitServerData( EndInfo.newUserData );
					callBack.SafeCall( true, data.code );
				}
				else if( data.code == -4 )
				{
					HClientManager.instance.SendByAuthenticate<LadderEndDown>( 
						HClientManager.URL_LADDER_END_GAME, serverObject, 
					                (isSuccess2,data2) => 
					{
						HUIManager.Instance.ShowLoadingMask( false, true );
						if ( isSuccess2 && data2.code == 0 && data2 != null )
						{
							EndInfo = data2.data;
							InitServerData( EndInfo.newUserData );
							callBack.SafeCall( true, data2.code );
						}
						else
						{
							callBack.SafeCall( false, data2.code );
						}
					
					});

				}
				else
				{
					HUIManager.Instance.ShowLoadingMask( false, true );
					callBack.SafeCall( false, data.code );
				}
			});
	}
	
	public void SendResetData()
	{
		CmdUp serverObject = new CmdUp( true );
		// The reply is ignored and no state changes.
		HClientManager.instance.SendByAuthenticate<object>( HClientManager.URL_LADDER_RESET_DATA, serverObject, 
			(isSuccess,data) => 
			{
				
			} );
	}
	
	public void SendGetStoreData( Action successCallback )
	{
		CmdUp serverObject = new CmdUp( true );
		HUIManager.Instance.ShowLoadingMask( true, true );
		HClientManager.instance.SendByAuthenticate<LadderShopInfo>( HClientManager.URL_LADDER_GET_STORE_DATA, serverObject, 
		   (isSuccess,data) => 
		{
			HUIManager.Instance.ShowLoadingMask( false, true );
			if( isSuccess && data.code == 0 && data != null )
			{
				// The list is replaced, not merged. On failure, a connection-error modal is shown
				// and successCallback is not called.
				m_commodityList.Clear();
				m_commodityList.AddRange(data.data.storeList);
				successCallback.SafeCall();
			}
			else
			{
				ModalManager.AddModal( TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content") );
			}
		} );
	}

	/// <summary>
	/// Sends the get store award.
	/// </summary>
	/// <param name="itemID">Item I.</param>
	/// <param name="itemType">Item type.</param>
	/// <param name="successCallback">Success callback.</param>
	public void SendGetStoreAward( int itemID, int itemType ,Action successCallback )
	{
		CmdUp serverObject = new CmdUp( true );
		serverObject.Add("itemId", itemID );
		serverObject.Add("storeType", itemType );
		HUIManager.Instance.ShowLoadingMask( true, true );
		// Only reports success; the local commodity list is not changed here.
		HClientManager.instance.SendByAuthenticate<LadderCommodityInfo[]>( HClientManager.URL_LADDER_SET_STORE_AWARD, serverObject, 
		   (isSuccess,data) => 
		{
			HUIManager.Instance.ShowLoadingMask( false, true );
			if( isSuccess && data.code == 0 && data != null )
			{
				successCallback.SafeCall();
			}
			else
			{
				ModalManager.AddModal( TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content") );
			}
		} );
	}

	/// <summary>
	/// Every ladder reply that updates MyInfo passes through here, so OnLadderInfoChange fires on
	/// each update.
	/// </summary>
	private void InitServerData( LadderDown serverData ) 
	{
		MyInfo = serverData;		
		OnLadderInfoChange.SafeCall();
	}
}
