/*
 * Data holder with two strings and two untyped ArrayLists.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class parseJSON {

	public string  title;
	public string  id;
	public ArrayList but_title;
	public ArrayList but_image;
}
