using UnityEngine;

public class CustomizationInfo
{
    public string bodyType;
    public string weapon;
    public string earth;
    public string uniform;
    public string hair;
    public string color;
    public string fusionHair = string.Empty;

    /// <summary>
    /// FromSlot is not a body type and is never compared in solveFusion.
    /// </summary>
    public enum GemsonaId
	{
		Quartz,
		Pearl,
		Ruby,
        FromSlot
	}

    /// <summary>
    /// Resuelve la fusion de 2 cuerpos
    /// Ambos cuerpos deberian ser validos para realizar una fusion, por lo tanto no se comprueba que si sean cuerpos validos!
    /// </summary>
    /// <param name="body1">customization de la gemsona 1</param>
    /// <param name="body2">customization de la gemsona 2</param>
    public static CustomizationInfo solveFusion(CustomizationInfo body1, CustomizationInfo body2)
    {
        CustomizationInfo fusionInfo = new CustomizationInfo();
        CustomizationInfo body1Male = new CustomizationInfo();
        CustomizationInfo body1Female = new CustomizationInfo();

        Debug.Log("BODY 1: " + body1.bodyType + " - uniform: " + body1.uniform + " - hair: " + body1.hair + " - color: " + body1.color + " - earth: " + body1.earth + " - weapon: " + body1.weapon);
        Debug.Log("BODY 2: " + body2.bodyType + " - uniform: " + body2.uniform + " - hair: " + body2.hair + " - color: " + body2.color + " - earth: " + body2.earth + " - weapon: " + body2.weapon);

        //Asigno quien es el macho y la hembra
        if (body1.bodyType == "Quartz" || body2.bodyType == "Quartz")
        {
            if (body1.bodyType == "Quartz")
            {
                body1Male = body1;
                body1Female = body2;
            }
            else
            {
                body1Male = body2;
                body1Female = body1;
            }

        }
		else if (body1.bodyType == "Pearl" || body2.bodyType == "Pearl")
        {
            if (body1.bodyType == "Pearl")
            {
                body1Male = body1;
                body1Female = body2;
            }
            else
            {
                body1Male = body2;
                body1Female = body1;
            }

        }


        //Color pelo
        if (body1Female.bodyType == "Ruby")
        {
            fusionInfo.color = body1Female.color;
            fusionInfo.hair = body1Female.hair;
            body1Male.fusionHair = body1Female.hair;
        }
		else if (body1Female.bodyType == "Pearl")
		{
			fusionInfo.color = body1Female.color;
			fusionInfo.hair = body1Female.hair;
		}

        // "0" means nothing is equipped.
        fusionInfo.earth = "0"; //a Ninguna tierra no lo tengo 
        fusionInfo.weapon = "0"; //no tengo ninguna arma equipada;
        fusionInfo.uniform = body1Male.uniform;

        // The name is male type then female type, for example "FusionQuartzRuby".
        fusionInfo.bodyType = "Fusion" + body1Male.bodyType + body1Female.bodyType;

        Debug.Log("FUSION RESULT -> " + fusionInfo);

        return fusionInfo;
    }
    public override string ToString()
	{
		return "CustomizationInfo: {bodyType: " + bodyType + ", uniform: " + uniform + ", hair: " + hair + ", earth: " + earth + ", weapon: " + weapon + ", color: " + color + "}";
	}
	
}
