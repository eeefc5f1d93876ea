/*
 * On Start, refills Items with the string values Utils.GetEnumStringValues returns for EnumName.
 */
using UnityEngine;

public class DropDownEnumListController : DropDownListController
{
    public string EnumName;

    void Start()
    {
        Items.Clear();
        string[] enums = Utils.GetEnumStringValues(EnumName);
        for (int i = 0; i < enums.Length; i++)
            Items.Add(enums[i]);
    }
}
