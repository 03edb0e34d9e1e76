/*
 * Returns the first Controller on the transform whose own name field equals conName, not the
 * GameObject's name; null when none matches.
 */
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class ControllerUtil
{

    public static Controller GetController(Transform target, string conName)
    {
        var controllers = target.GetComponents<Controller>();
        if (controllers != null && controllers.Length > 0)
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                var controller = controllers[i];
                if (controller.name == conName)
                    return controller;
            }
        }
        return null;
    }

}
