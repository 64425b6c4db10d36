/*
 * Translates between two product identifier schemes through a pair of fixed lookup tables, and
 * finds a product by id in MainCamera's product list. GetSDKProductId maps a digit id to its
 * counterpart string, and GetProductId holds the same pairs reversed and in the same order, so an
 * entry added to one table needs its partner in the other. GetCurrencySymbol translates first and
 * then searches the list. Instance hands out one shared object created on first access.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductIdInfo
{
	private static ProductIdInfo _instance;

	private static readonly object lockobj = new object();

	public string currencySymbol = string.Empty;

	public bool haveGetCurrencySymbol;

	/// <summary>
	/// Creates the object on the first read, while _instance is null, and returns that same object
	/// afterwards.
	/// </summary>
	public static ProductIdInfo Instance
	{
		get
		{
			if (_instance == null)
			{
				lock (lockobj)
				{
					_instance = new ProductIdInfo();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Unknown ids log a message and return string.Empty, unlike GetProductId, which returns its
	/// input unchanged.
	/// </summary>
	public string GetSDKProductId(string productid)
	{
		string text = string.Empty;
		// A string switch compares exactly, so an id with surrounding spaces or any extra
		// character falls to default.
		switch (productid)
		{
			case "92030010":
				text = "772fc52f32dc40d8903ef2bfafdde0c0";
				break;
			case "92030011":
				text = "98e4fac7a01848aba9fe8c65f3c6bd83";
				break;
			case "92030012":
				text = "8abc6ef6bcb44e57be3311aa6787924a";
				break;
			case "92030013":
				text = "90390f8bffd148308f8bbf3ddae4d0bd";
				break;
			case "92030014":
				text = "1e150487ff604e18bbbbd8c41f7a3ff6";
				break;
			case "89010008":
				text = "1d5d3a1916754f5681a7caa63134f4ab";
				break;
			case "93011001":
				text = "5e0ae764b67141029831715bcdb2d079";
				break;
			case "89010005":
				text = "e67166bf687b4d0eadd623c49beab467";
				break;
			case "89010023":
				text = "f403478268744879a9d06f482fb2cd89";
				break;
			case "89010007":
				text = "69394898655246d5bd5b04e59655333c";
				break;
			case "89010010":
				text = "68fd5930dddd480aa28facb46b0774e5";
				break;
			case "89010011":
				text = "fe33065e11b344caa23bfd87b581a8d8";
				break;
			case "89010012":
				text = "62c1622e27cc43deb529a2663da57cc8";
				break;
			case "92010002":
				text = "7fe90a476abb49f4a7fc8d0635757b46";
				break;
			case "92020019":
				text = "a8a5ea23c0f74cb5b5a4208c21591ade";
				break;
			case "92020020":
				text = "4147c4a471d641a381119ba29e35acf9";
				break;
			case "92020021":
				text = "390056f47b7849228687a49bd7888093";
				break;
			case "92020022":
				text = "9aebcf9f950e43daab35376c64039ce3";
				break;
			case "92020023":
				text = "b22d205d58364cad9fbaf97e115d042b";
				break;
			case "92020024":
				text = "b660a48f26e344d9bc0beccc612e0bb7";
				break;
			case "93010002":
				text = "15006485a9724f9ea6837e09fa02145a";
				break;
			case "93010004":
				text = "d9614414dfcd4c70aebc3c56918a06dd";
				break;
			case "93010006":
				text = "25de66be8b3440169d73f9e96a2ad897";
				break;
			case "89010006":
				text = "e3e97255f23840f9bd11176b1caa963c";
				break;
			case "89010013":
				text = "b7dd2746b7f548f59ebef702da2d87e1";
				break;
			case "89010021":
				text = "abc399dab5ac4b0897ed16c1d4d5ec9b";
				break;
			case "93011005":
				text = "c283b2da545b41fe8af8beb4ed02a767";
				break;
			case "86010001":
				text = "211726b0d25048a4bf2858570760a645";
				break;
			case "86010002":
				text = "90176e924ee547e2a9edeccc52136ff9";
				break;
			case "86010003":
				text = "47629f4cc91f4225bb2ea926aec13845";
				break;
			case "86010004":
				text = "790ea8b62535403696b98bcf5dc6c97b";
				break;
			case "86010005":
				text = "a158a3083c054da0a7c132b128b93556";
				break;
			case "86010006":
				text = "5afbf415f5bc4216a91476619c95bc72";
				break;
			case "87010006":
				text = "2c17e2f4f6734706a94c67380d5b34e5";
				break;
			case "87010007":
				text = "ce20beef49c5486eb653273adf037feb";
				break;
			case "87010008":
				text = "b64e747e9ff8490fa584ddf05f592992";
				break;
			case "89020001":
				text = "635fce07b18d45c4a42dd5c2a0466d59";
				break;
			case "89010014":
				text = "02ca4a7d3fa5411c885f227409d34258";
				break;
			case "89010015":
				text = "4bbec725720642cca29ac0c5c32bd82b";
				break;
			case "89010016":
				text = "cc4367f795c14cf58cc55ecce2455d2c";
				break;
			case "89010017":
				text = "ff4fc07fc32840c78560077b9c9b1c83";
				break;
			default:
				Debug.Log((object)("This ID does not exist: " + productid));
				break;
		}
		return text;
	}

	/// <summary>
	/// The result is a Product, not a symbol: the element whose id equals the translated id.
	/// List.Find gives null when nothing matches, and null also comes back when _products is null.
	/// </summary>
	public Product GetCurrencySymbol(string productid)
	{
		Debug.Log((object)("--------------Product id : " + productid));
		// The list is matched against the translated id, not the id passed in; for "92030010" the
		// search looks for the string in that case of GetSDKProductId.
		string sdkId = GetSDKProductId(productid);
		List<Product> products = MainCamera.GetInstance()._products;
		if (products != null)
		{
			return products.Find((Product product) => product.id == sdkId);
		}
		return null;
	}

	/// <summary>
	/// Reverses GetSDKProductId, so GetProductId(GetSDKProductId("92030010")) returns "92030010". A
	/// value with no entry, including an id already in digit form, is logged and returned as given.
	/// </summary>
	public string GetProductId(string productid)
	{
		string text = productid;
		// The keys are lowercase and the switch is case-sensitive, so the same id written in
		// uppercase falls to default and is returned unchanged.
		switch (productid)
		{
			case "772fc52f32dc40d8903ef2bfafdde0c0":
				text = "92030010";
				break;
			case "98e4fac7a01848aba9fe8c65f3c6bd83":
				text = "92030011";
				break;
			case "8abc6ef6bcb44e57be3311aa6787924a":
				text = "92030012";
				break;
			case "90390f8bffd148308f8bbf3ddae4d0bd":
				text = "92030013";
				break;
			case "1e150487ff604e18bbbbd8c41f7a3ff6":
				text = "92030014";
				break;
			case "1d5d3a1916754f5681a7caa63134f4ab":
				text = "89010008";
				break;
			case "5e0ae764b67141029831715bcdb2d079":
				text = "93011001";
				break;
			case "e67166bf687b4d0eadd623c49beab467":
				text = "89010005";
				break;
			case "f403478268744879a9d06f482fb2cd89":
				text = "89010023";
				break;
			case "69394898655246d5bd5b04e59655333c":
				text = "89010007";
				break;
			case "68fd5930dddd480aa28facb46b0774e5":
				text = "89010010";
				break;
			case "fe33065e11b344caa23bfd87b581a8d8":
				text = "89010011";
				break;
			case "62c1622e27cc43deb529a2663da57cc8":
				text = "89010012";
				break;
			case "7fe90a476abb49f4a7fc8d0635757b46":
				text = "92010002";
				break;
			case "a8a5ea23c0f74cb5b5a4208c21591ade":
				text = "92020019";
				break;
			case "4147c4a471d641a381119ba29e35acf9":
				text = "92020020";
				break;
			case "390056f47b7849228687a49bd7888093":
				text = "92020021";
				break;
			case "9aebcf9f950e43daab35376c64039ce3":
				text = "92020022";
				break;
			case "b22d205d58364cad9fbaf97e115d042b":
				text = "92020023";
				break;
			case "b660a48f26e344d9bc0beccc612e0bb7":
				text = "92020024";
				break;
			case "15006485a9724f9ea6837e09fa02145a":
				text = "93010002";
				break;
			case "d9614414dfcd4c70aebc3c56918a06dd":
				text = "93010004";
				break;
			case "25de66be8b3440169d73f9e96a2ad897":
				text = "93010006";
				break;
			case "e3e97255f23840f9bd11176b1caa963c":
				text = "89010006";
				break;
			case "b7dd2746b7f548f59ebef702da2d87e1":
				text = "89010013";
				break;
			case "abc399dab5ac4b0897ed16c1d4d5ec9b":
				text = "89010021";
				break;
			case "c283b2da545b41fe8af8beb4ed02a767":
				text = "93011005";
				break;
			case "211726b0d25048a4bf2858570760a645":
				text = "86010001";
				break;
			case "90176e924ee547e2a9edeccc52136ff9":
				text = "86010002";
				break;
			case "47629f4cc91f4225bb2ea926aec13845":
				text = "86010003";
				break;
			case "790ea8b62535403696b98bcf5dc6c97b":
				text = "86010004";
				break;
			case "a158a3083c054da0a7c132b128b93556":
				text = "86010005";
				break;
			case "5afbf415f5bc4216a91476619c95bc72":
				text = "86010006";
				break;
			case "2c17e2f4f6734706a94c67380d5b34e5":
				text = "87010006";
				break;
			case "ce20beef49c5486eb653273adf037feb":
				text = "87010007";
				break;
			case "b64e747e9ff8490fa584ddf05f592992":
				text = "87010008";
				break;
			case "635fce07b18d45c4a42dd5c2a0466d59":
				text = "89020001";
				break;
			case "02ca4a7d3fa5411c885f227409d34258":
				text = "89010014";
				break;
			case "4bbec725720642cca29ac0c5c32bd82b":
				text = "89010015";
				break;
			case "cc4367f795c14cf58cc55ecce2455d2c":
				text = "89010016";
				break;
			case "ff4fc07fc32840c78560077b9c9b1c83":
				text = "89010017";
				break;
			default:
				Debug.Log((object)("This ID does not exist: " + productid));
				break;
		}
		return text;
	}
}
