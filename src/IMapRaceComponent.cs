/*
 * Declares a component receiving its owner of type T and a Race to set up.
 */
using System;
using com.branevia.retroracers.model.item.game.race;
using UnityEngine;
using Object = UnityEngine.Object;

public interface IMapRaceComponent<T>
{
    void Initialize(T p_owner);

    void SetupRace(Race p_race);
}
