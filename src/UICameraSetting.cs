/*
 * In Awake, sets this camera's orthographic size to 320 on phones and 384 on every other device
 * model.
 */
using UnityEngine;


public class UICameraSetting : MonoBehaviour 
{
    void Awake()
    {
        if (GameController.Instance.deviceModel == DeviceModel.Phone)
        {
            camera.orthographicSize = 320f;
        }
        else
        {
            camera.orthographicSize = 384f;
        }        
    }
}
