/*
 * Maps a reward's type and id to an icon path, and for items also to localized name and
 * description strings. Ids of 10000 and above count as OTA items and get flat "item_" or "vitem_"
 * icon names instead of folder paths.
 */
using UnityEngine;

public class ResourcePathConfig
{
    public ResourcePathConfig(){}

    public static bool IsOTAItem(int Id)
    {
        return Id >= 10000;
    }

	public static void ItemPathConfig( int type, int id, ref string name ,ref string desc, ref string fix_icon)
	{
		switch( type )
		{
		// Cards set only the icon, so the name and desc passed by ref keep their previous values.
		case 2:
			{
				fix_icon = "Cards/126_126/" + id;
			}
			break;
		case 1:
			{
                // Example: id 10005 gives "item_10005", and id 30 gives "Item/30" with the keys
                // "item.name.30" and "item.desc.30".
                if (IsOTAItem(id))
                {
                    fix_icon = "item_" + id;
                }
                else
                {
				    fix_icon = "Item/" + id;
                }
				name = StringUtil.GetString("item.name." + id);
				desc = StringUtil.GetString("item.desc." + id);
			}
			break;
		default:
			{
                // OTA ids of other types get only an icon. Others get, for type 3 id 4,
                // "VItem/3/4" and the keys "vitem.name_3.sub_4" and "vitem.desc_3.sub_4".
                if (IsOTAItem(id))
                {
                    fix_icon = "vitem_" + type + "_" + id;
                }
                else
                {
                     fix_icon = "VItem/" + type + "/" + id;
                     name = StringUtil.GetString("vitem.name_" + type + ".sub_" + id);
                     desc = StringUtil.GetString("vitem.desc_" + type + ".sub_" + id);
                }
			}
			break;
		}
	}
}
