/*
 * When L is pressed, appends a text listing of commodity configs whose Paytype is 3 to a fixed
 * file path, creating the file if absent. Each row holds name, amount, price and id separated by
 * runs of spaces, followed by a blank line.
 */
using JsonFx.Json;
using System.IO;
using UnityEngine;

public class testjason : MonoBehaviour
{
	private void Load()
	{
		StreamWriter streamWriter;
		FileInfo fileInfo = new FileInfo("F://Commodity.txt");
		// An existing file is appended to, so repeated presses add duplicate rows rather than
		// replacing them.
		if (!fileInfo.Exists)
		{
			streamWriter = fileInfo.CreateText();
		}
		else
		{
			streamWriter = fileInfo.AppendText();
		}
		CommodityConfig[] array = Resourcer.LoadConfig<CommodityConfig>("Data/CommodityConfig");
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].Paytype == 3)
			{
				streamWriter.WriteLine(string.Concat(new object[]
				{
					array[i].Name,
					"                    ",
					array[i].Amount,
					"                        ",
					array[i].Price,
					"                           ",
					array[i].CommodityID
				}));
				streamWriter.WriteLine(string.Empty);
			}
		}
		streamWriter.Close();
		streamWriter.Dispose();
	}

	private void Update()
	{
		// GetKeyDown is true only in the frame the key goes down, so holding L writes the listing
		// once per press.
		if (Input.GetKeyDown(KeyCode.L))
		{
			Debug.Log("niemi");
			Load();
		}
	}
}
