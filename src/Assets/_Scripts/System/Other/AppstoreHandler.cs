/*
 * Singleton whose members only write log messages: Awake and openAppInStore log a notice in the
 * Editor, and appstoreClosed always logs.
 */
using UnityEngine;

public class AppstoreHandler : Singleton<AppstoreHandler> 
{

    void Awake()
    {
        if (Application.isEditor)
            Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
    }

    public void openAppInStore(string appID)
    {
        if (Application.isEditor)
            Debug.Log("AppstoreHandler:: Cannot open Appstore in Editor.");
    }

    public void appstoreClosed()
    {
        Debug.Log("AppstoreHandler:: Appstore closed.");
    }
}
