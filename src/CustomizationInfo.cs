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
        CustomizationInfo maleBody = new CustomizationInfo();
        CustomizationInfo femaleBody = new CustomizationInfo();

        Debug.Log("BODY 1: " + body1.bodyType + " - uniform: " + body1.uniform + " - hair: " + body1.hair + " - color: " + body1.color + " - earth: " + body1.earth + " - weapon: " + body1.weapon);
        Debug.Log("BODY 2: " + body2.bodyType + " - uniform: " + body2.uniform + " - hair: " + body2.hair + " - color: " + body2.color + " - earth: " + body2.earth + " - weapon: " + body2.weapon);

        //Asigno quien es el macho y la hembra
        if (body1.bodyType == "Quartz" || body2.bodyType == "Quartz")
        {
            if (body1.bodyType == "Quartz")
            {
                maleBody = body1;
                femaleBody = body2;
            }
            else
            {
                maleBody = body2;
                femaleBody = body1;
            }

        }
		else if (body1.bodyType == "Pearl" || body2.bodyType == "Pearl")
        {
            if (body1.bodyType == "Pearl")
            {
                maleBody = body1;
                femaleBody = body2;
            }
            else
            {
                maleBody = body2;
                femaleBody = body1;
            }

        }


        //Color pelo
        if (femaleBody.bodyType == "Ruby")
        {
            fusionInfo.color = femaleBody.color;
            fusionInfo.hair = femaleBody.hair;
            maleBody.fusionHair = femaleBody.hair;
        }
		else if (femaleBody.bodyType == "Pearl")
		{
			fusionInfo.color = femaleBody.color;
			fusionInfo.hair = femaleBody.hair;
		}

        // "0" means nothing is equipped.
        fusionInfo.earth = "0"; //a Ninguna tierra no lo tengo 
        fusionInfo.weapon = "0"; //no tengo ninguna arma equipada;
        fusionInfo.uniform = maleBody.uniform;

        // The name is male type then female type, for example "FusionQuartzRuby".
        fusionInfo.bodyType = "Fusion" + maleBody.bodyType + femaleBody.bodyType;

        Debug.Log("FUSION RESULT -> " + fusionInfo);

        return fusionInfo;
    }
    public override string ToString()
	{
		return "CustomizationInfo: {bodyType: " + bodyType + ", uniform: " + uniform + ", hair: " + hair + ", earth: " + earth + ", weapon: " + weapon + ", color: " + color + "}";
	}
	
}
