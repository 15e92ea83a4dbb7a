/*
 * Copies a Hashtable's entries into an object's public fields by name, converting each value to
 * the field's type; keys with no matching field are skipped.
 */
using System;
using System.Collections;
using System.Reflection;

public static class ReflectionUtils
{
	// 用 ht 中的值设置 obj 的同名公共字段
	public static void FromHashtable (Hashtable ht, object obj)
	{
		foreach (DictionaryEntry entry in ht) {
			FieldInfo field = obj.GetType ().GetField ((string)entry.Key);
			if (field != null) {
				field.SetValue (obj, Convert.ChangeType (entry.Value, field.FieldType));
			}
		}
	}
}
