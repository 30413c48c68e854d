/*
 * Holds a LocationLibrary reference and answers area-completion checks, reporting every area id as
 * complete.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    public LocationLibrary LocationLibrary;

    private void Start()
    {

    }

    public bool CheckIfAreaComplete(int areaId)
    {
        return true;
    }

    public void Reset()
    {

    }

    public void Load()
    {

    }

    public void Save()
    {

    }
}
