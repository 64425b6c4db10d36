using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Car stats are base data plus one bonus per UpgradeType; nitro, slope and drift data fall back to
/// shared resources when unset.
/// </summary>
public class BaseCarPropertyManager : ICarPropertyManager
{
	public BaseCarPropertyManager()
	{
	}

	/// <summary>
	/// Initilize with car data in resources / project
	/// </summary>
	public BaseCarPropertyManager(CarData p_baseCarData, NitroEngineData p_nitrodata)
	{
		BaseCarData = p_baseCarData;
		NitroData = p_nitrodata;

	}

	#region Private Field

	CarData m_baseCarData;
	NitroEngineData m_nitroData;
	SlopeEngineData m_slopeData;
    DriftFrictionData m_driftFrictionData;
	BaseCar _ownerCar;

	#endregion

	#region Property

	public CarData BaseCarData
	{ 
        get
        {
            return m_baseCarData;
        }

        set
        {
            // Stores a clone, so OverrideCarModelValues changes only this car's copy and never the
            // shared CarData asset.
            m_baseCarData = Object.Instantiate(value) as CarData;
        }
    }

	public NitroEngineData NitroData {
		get {
			// This lazy fallback bypasses the setter, so RemainingNitroUses is not refilled by it.
			return m_nitroData ?? (m_nitroData = RRApplication.Instance.Resources.BaseNitroData);
		}
		set {
			m_nitroData = value;
			// Uses are refilled from the current bonuses, so assign nitro data after the upgrade
			// values if those should count.
			RemainingNitroUses = GetNitroUses();
		}
	}	
	
	public int RemainingNitroUses {
        get;
        set;
	}

	public SlopeEngineData SlopeData {
		get {
			return m_slopeData ?? (m_slopeData = RRApplication.Instance.Resources.BaseSlopeEngineData);
		}
		set {
			m_slopeData = value;
		}
	}

    public DriftFrictionData DriftFrictionData {
        get {
            return m_driftFrictionData ?? (m_driftFrictionData = RRApplication.Instance.Resources.DriftFrictionData);
        }
        set {
            m_driftFrictionData = value;
        }
    }

    #endregion

    #region NEW UPGRADES FORMAT METHODS

    List<float> _currentBonuses;
	/// <summary>
	/// Usa esse cara sempre que quiser usar a seguinte list<float> para saber o valor dos booster.
	/// </summary>
	List<float> m_currentBonuses
	{
		get 
		{
			// Reading before any upgrade is set yields all-zero bonuses.
			if (_currentBonuses == null)
				Startup();
			return _currentBonuses;
		}

		set
		{
			_currentBonuses = value;
		}
	}

	/// <summary>
	/// Essa variavel de classe eh auto explicativa. Nao precisa ser chamada no startup<!-- -->!
	/// </summary>
	CarModel m_carModel;
	public CarModel CarModel
	{
		get
		{
			return m_carModel;
		}
		set
		{
			m_carModel = value;
		}
	}

	/// <summary>
	/// Essa variavel de classe eh auto explicativa. Nao precisa ser chamada no startup<!-- -->!
	/// </summary>
	int m_carLevel;
	public int CarLevel
	{
		get
		{
			return m_carLevel;
		}
		set
		{
			m_carLevel = value;
		}
	}

	/// <summary>
	/// Use este método sempre que quiser sobrepor os valores comumente editados no IBaseCar respectivos ao Car Model.
	/// Ex: playerCarPropertyManager.SetCarModel(this, CarModelManager.Instance.BMWM3);
	/// </summary>
	/// <param name="p_carModel">CarModelManager param.</param>
	public void SetCarModel(BaseCar ownerCar, CarModel p_carModel)
	{
		//Guardando em variavel de instancia (universal da classe) a referencia para o carro que usa essa classe como property manager. Para dar um jeito quando nao for referencia mas for
		//Instanciado pelo CarBuilder fazer outra logica usando essa referencia. Fazendo aqui assim para garantir mais flexibilidade no script no caso de o carro nao ser spawnado pelo builder.
		_ownerCar = ownerCar;

		m_carModel = p_carModel;
		OverrideCarModelValues(p_carModel);
	}

	/// <summary>
	/// Eh essa a funcao q faz o trabalho de sobreescrever no BaseCarPropertyManager o que se tem de valores do model do carro que acontecem no 'SetModels'<!-- -->.
	/// Perceba que UpgradeMgr nao faz nada com os models<!-- --> que eh mexido aqui no BCPM\n<!-- -->
	/// Ps<!-- -->.: O reaproveitamento dos valores pre sobrescrita nao acontece aqui, estou deixando a cargo do script do carro continuar a fazer o reset dos valores antigos.
	/// </summary>
	/// <param name="p_model">Model.</param>
	public void OverrideCarModelValues(CarModel p_model)
	{
		// Writes into the cloned base data, so BaseCarData must be assigned first; fields not
		// listed keep their data values.
		m_baseCarData.MaxSpeedInKPH = p_model.MaxSpeedInKPH;
		m_baseCarData.ZeroToMaxSpeedInSeconds = p_model.ZeroToMaxSpeedInSeconds;
		m_baseCarData.TurningStrength = p_model.TurningStrength;
		m_baseCarData.MaxFuel = p_model.TankCapacity;
	}

	/// <summary>
	/// Funcao que deve ser chamada sempre que seja preciso limpar/inicializar os valores de upgrade.
	/// </summary>
	void Startup()
	{
		//Descobrindo quantos tipo enums tem para usar na lista.
		_currentBonuses = new List<float>(System.Enum.GetValues(typeof(UpgradeType)).Length);
		// Capacity equals the number of UpgradeType values, giving one zero per type; lookups
		// index by (int)type, so the enum must run from 0 to count-1.
		for (int i=0; i < _currentBonuses.Capacity; i++)
			_currentBonuses.Add(0f);
	}

	/// <summary>
	/// Sobrescrevendo os valores de upgrades dessa classe com quaisquer valores de List<float> passada.
	/// </summary>
	/// <param name="p_values"></param>
	public void SetUpgradeValues(List<float> p_values)
	{
		// Keeps the caller's list itself, so later additions change that list too; it must hold an
		// entry for every UpgradeType index, and null brings back the lazy zero list.
		_currentBonuses = p_values;
	}

	/// <summary>
	/// Somando na lista de variaveis dessa classe para guardar os valores de boost.
	/// </summary>
	public void AddUpgradeValues(List<float> p_values)
	{
		if (_currentBonuses == null)
			Startup();

		// p_values needs at least as many entries as the bonus list; extra entries are ignored.
		for (int i = 0; i < _currentBonuses.Count; i++)
		{
			_currentBonuses[i] += p_values[i];
		}
	}

	public void ClearUpgradeValues()
	{
		// Replaces the list, so every bonus returns to zero.
		Startup();
	}

	/// <summary>
	/// Retorna o valor que guardamos para modificiar determinadas variaveis nesse mesmo script.
	/// </summary>
	/// <returns>The upgrade value.</returns>
	/// <param name="p_type">Upgrade type.</param>
	public float GetUpgradeValue(UpgradeType p_type)
	{
        return m_currentBonuses[(int)p_type];
	}

	#endregion

	#region ICarPropertyManager

	/// <summary>
	/// Use getter/setter caso tenha alguma abordagem diferente para setar o valor dependendo do engine, por exemplo nos inimigos (fake position manager) etc.
	/// </summary>
	public virtual float GetCurrentSpeedKPHMasked(CarEngine p_engine)
	{
        return CarUpgradeManager.Instance.GetMaskedCarSpeed(CarModel, CarLevel, p_engine.CurrentSpeedKPH);
	}

	public virtual float GetNormalizedSpeed(CarEngine p_engine)
	{
		// A zero engine max speed gives infinity or NaN.
		return p_engine.CurrentSpeedKPH / p_engine.MaxSpeedInKPH;
	}
	
	public virtual float GetCurrentSpeed(CarEngine p_engine)
	{
		return p_engine.CurrentSpeed * 1f;
	}
	
	public virtual float GetCurrentSpeedKPH(CarEngine p_engine)
	{
		return p_engine.CurrentSpeedKPH * 1f;
	}
	
	public float GetMaxSpeedWithNitroKPH()
	{
        return NitroData.MaxSpeedWhileUsingBoost + GetUpgradeValue(UpgradeType.MaxSpeedWithNitro);
	}
	
	public float GetMaxTurningStrength()
	{
        return m_baseCarData.TurningStrength + GetUpgradeValue(UpgradeType.Steering);
	}
	
	public float GetTurningStrength(CarEngine p_engine)
	{                
        if(m_baseCarData == null)
            return 0f;
        
		// Speed ratio capped at 1: with threshold 60, 30 km/h samples the curve at 0.5 and 90 km/h
		// at 1.
		float speedOffSet = p_engine.CurrentSpeedKPH > m_baseCarData.SpeedThreshold ? 1.0f
		                        : p_engine.CurrentSpeedKPH / m_baseCarData.SpeedThreshold;
        return (m_baseCarData.TurningStrength + GetUpgradeValue(UpgradeType.Steering))
				* m_baseCarData.TurningCurve.Evaluate(speedOffSet);
	}

	public float GetCarZeroToMax()
	{
        // The bonus adds to seconds, so its sign decides whether the time grows or shrinks.
        return BaseCarData.ZeroToMaxSpeedInSeconds + GetUpgradeValue(UpgradeType.CarAcceleration);
	}

	public float GetSteeringAccelFactor()
	{
  		return BaseCarData.SteeringAccelFactor;
	}

	public float GetDriftingAccelFactor()
	{
    	return BaseCarData.DriftingAccelFactor;
	}

	public float GetCarMaxSpeed()
	{
		// Converts km/h to m/s (1000/3600): 180 km/h gives 50 m/s.
		return GetCarMaxSpeedKPH() * 0.2777778f;
	}

	public float GetCarMaxSpeedKPH()
	{
        // The endless buff applies only when SetCarModel has supplied the owner car.
        if (StaticData.RaceType == RaceType.Endless && _ownerCar != null && _ownerCar.View.ModifyMaxSpeedBuff != null)
            return BaseCarData.MaxSpeedInKPH + GetUpgradeValue (UpgradeType.MaxSpeed) + _ownerCar.View.ModifyMaxSpeedBuff.modifySpeed;
        else
		    return BaseCarData.MaxSpeedInKPH + GetUpgradeValue (UpgradeType.MaxSpeed);
	}

	public float GetMaxFuel()
	{
		return m_baseCarData.MaxFuel + GetUpgradeValue (UpgradeType.MaxFuel);
	}
    
    public AnimationCurve GetGearCurve()
    {
		return m_baseCarData.GearCurve;
	}
	
	public float GetBrakingSpeedThreshold()
	{
		return BaseCarData.BrakingSpeedThreshold;
	}

	public float GetBrakingForce()
	{
		return BaseCarData.BrakingForce;
	}

	public float GetLesserBrakingForce()
	{
		return BaseCarData.LesserBrakingForce;
	}

	public AnimationCurve GetTurningCurve()
	{
		return BaseCarData.TurningCurve;
	}
    
	public float GetSpeedThreshold()
	{
        return BaseCarData.SpeedThreshold;
    }
    
	public float GetRelativeCurveForce()
	{
		return BaseCarData.RelativeCurveForce;
	}
    
	public float GetMultiplierOnCollisionFromTheBack()
	{
		return BaseCarData.BoostMultiplierOnCollisionFromTheBack;
	}
    
	public float GetNitroMaxSpeedKPH()
	{
		return NitroData.MaxSpeedBuffInKPH + GetUpgradeValue(UpgradeType.NitroMaxSpeed);
	}
	
	public float GetNitroDuration()
	{
		return NitroData.NitroDuration + GetUpgradeValue(UpgradeType.NitroDuration);
	}
	
	public int GetNitroUses()
	{
		// The sum is floored: 2 base uses plus a 1.5 bonus gives 3.
		return Mathf.FloorToInt(NitroData.NumberOfUses + GetUpgradeValue(UpgradeType.NitroUses));
	}
    
	public AnimationCurve GetNitroAccelerationCurve()
	{
		return NitroData.AccelerationCurve;
	}
	
	public float GetNitroZeroToMax()
	{
		return NitroData.ZeroToMaxBuffInSeconds;
	}
	
	public float GetNitroStabilizationSpeed()
	{
		return NitroData.StabilizationSpeed;
	}

	#endregion
}
