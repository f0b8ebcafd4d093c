/*
 * Extension methods that turn a Hashtable or string dictionary into JSON text and parse JSON text
 * back, passing all the work to MiniJSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALVEDOR.SOP
{
public static class MiniJsonExtensions 
{
	public static string toJson(this Hashtable obj){
		return MiniJSON.jsonEncode( obj );
	}

    public static string toJson(this Dictionary<string, string> obj)
    {
        return MiniJSON.jsonEncode(obj);
    }

	/// <summary>
	/// The as cast gives null whenever the decoded root is not an ArrayList, for example a JSON
	/// object.
	/// </summary>
	public static ArrayList arrayListFromJson(this string json){
		return MiniJSON.jsonDecode( json ) as ArrayList;
	}

	public static Hashtable hashtableFromJson(this string json){
		return MiniJSON.jsonDecode( json ) as Hashtable;
	}
}
}
