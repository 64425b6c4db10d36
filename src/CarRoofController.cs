using System;
using UnityEngine;

/// <summary>
/// Controller of the CarRoofView, the rank markers over rival cars.
/// </summary>
public class CarRoofController : BaseController
{
	protected override string m_path
	{
		get { return "CarRoof"; }
	}
}
