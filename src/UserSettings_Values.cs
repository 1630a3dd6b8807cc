/*
 * Plain holder for field of view, sensitivity, game volume and last chosen player class, each set
 * from the matching constructor argument.
 */
using UnityEngine;

public class UserSettings_Values
{
    public float fieldOfView;
    public int sensitivity;
    public float gameVolume;
    public int playerClass;

    public UserSettings_Values(float fov, int sens, float volume, int lastClass) {
        fieldOfView = fov;
        sensitivity = sens;
        gameVolume = volume;
        playerClass = lastClass;
    }
}
