using System;

/// <summary>
/// A trial car offer. Place is a TrialCarPlace; the highest Sort among the offers still before
/// EndDate wins. An empty or "0" TestDriveCarID means a random car.
/// </summary>
public class TrialCarDown
{
    public int Place;

    public int Sort;

    public DateTime EndDate;

    public string TestDriveCarID;
}
