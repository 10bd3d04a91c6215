/*
 * Static game helpers: a frame-time velocity integrator, an angle and a distance between points,
 * name lookups of flash objects and children, and quality control. Quality levels go through a
 * lazily built map from EQualitySettings values to indices in QualitySettings.names.
 * analizeGraphicSettings sets lockedQuality, which setGraphicSettings and rotateQualitySettings
 * then read, so it should run before them. rotateQualitySettings steps the level up to that cap,
 * wraps back to the fastest level, and matches the target frame rate to the result.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TUtils
{

    /// <summary>
    /// Sentinel for the bounds of computeVelocity: a Min or Max equal to minus or plus this value
    /// disables that clamp instead of acting as a limit.
    /// </summary>
    public const float DEFAULT_MIN_MAX_VALUE = 100000;

    public static EQualitySettings lockedQuality;
    /// <summary>
    /// Built on the first getQualityTranslator call and cached afterwards; a quality name not found
    /// in QualitySettings.names maps to index 0.
    /// </summary>
    public static Dictionary<EQualitySettings, int> qualityTranslator = null;
    public static Dictionary<EQualitySettings, int> getQualityTranslator()
    {
        if (qualityTranslator == null)
        {
            qualityTranslator = new Dictionary<EQualitySettings, int>();
            qualityTranslator.Add(EQualitySettings.FASTEST, TUtils.qualitySettingByName("Fastest"));
            qualityTranslator.Add(EQualitySettings.FAST, TUtils.qualitySettingByName("Fast"));
            qualityTranslator.Add(EQualitySettings.SIMPLE, TUtils.qualitySettingByName("Simple"));
            qualityTranslator.Add(EQualitySettings.GOOD, TUtils.qualitySettingByName("Good"));
            qualityTranslator.Add(EQualitySettings.BEAUTIFUL, TUtils.qualitySettingByName("Beautiful"));
            qualityTranslator.Add(EQualitySettings.FANTASTIC, TUtils.qualitySettingByName("Fantastic"));
        }
        return qualityTranslator;
    }


    public static float min(float Number1, float Number2)
    {
        return (Number1 <= Number2) ? Number1 : Number2;
    }

    public static float max(float Number1, float Number2)
    {
        return (Number1 >= Number2) ? Number1 : Number2;
    }

    /// <summary>
    /// Each shorter overload forwards with the next parameter defaulted: acceleration, drag and
    /// gravity to 0, Min and Max to the sentinel bounds, so no clamp applies.
    /// </summary>
    public static float computeVelocity(float Velocity)
    {
        return TUtils.computeVelocity(Velocity, 0);
    }
    public static float computeVelocity(float Velocity, float Acceleration)
    {
        return TUtils.computeVelocity(Velocity, Acceleration, 0);
    }
    public static float computeVelocity(float Velocity, float Acceleration, float Drag)
    {
        return TUtils.computeVelocity(Velocity, Acceleration, Drag, -DEFAULT_MIN_MAX_VALUE);
    }
    public static float computeVelocity(float Velocity, float Acceleration, float Drag, float Min)
    {
        return TUtils.computeVelocity(Velocity, Acceleration, Drag, Min, DEFAULT_MIN_MAX_VALUE);
    }
    public static float computeVelocity(float Velocity, float Acceleration, float Drag, float Min, float Max)
    {
        return TUtils.computeVelocity(Velocity, Acceleration, Drag, Min, Max, 0);
    }
    public static float computeVelocity(float Velocity, float Acceleration, float Drag, float Min, float Max, float gravity)
    {
        //velocity: can be either positive or negative.
        //acceleration: rate at which the velocity is changing.
        //drag: friction, applies only when acceleration=0.
        //max: an absolute value cap for velocity (defaults to non).

        //apply gravity
        if (gravity != 0)
            Velocity += gravity * Time.deltaTime;

        // Gravity has already been added above, so it acts whether acceleration or drag is used.
        if (Acceleration != 0)
        {
            Velocity += Acceleration * Time.deltaTime;
        }
        else if (Drag != 0)
        {
            float dragComponent = Drag * Time.deltaTime;
            // Drag pulls the velocity toward zero without crossing it: with Drag 10 and deltaTime
            // 0.1 the step is 1, so 5 becomes 4, -5 becomes -4 and 0.5 becomes 0.
            if (Velocity - dragComponent > 0)
                Velocity -= dragComponent;
            else if (Velocity + dragComponent < 0)
                Velocity += dragComponent;
            else
                Velocity = 0;
        }

        // A zero velocity skips clamping, so bounds that exclude zero do not move a stopped
        // object.
        if (Velocity != 0)
        {
            // Only a bound differing from the sentinel clamps; Min is tested last, so it wins when
            // Min exceeds Max.
            if (Max != DEFAULT_MIN_MAX_VALUE && Velocity > Max)
                Velocity = Max;
            if (Min != -DEFAULT_MIN_MAX_VALUE && Velocity < Min)
                Velocity = Min;
        }

        return Velocity;
    }

    public static float getAngle(float x1, float y1, float x2, float y2)
    {
        float dx = x2 - x1;
        float dy = y2 - y1;
        if (dx == 0 && dy == 0)
            return 0;

        float PIOver4 = Mathf.PI * 0.25f;
        float PIx3Over4 = 3 * PIOver4;
        float absoluteY = (dy < 0) ? -dy : dy;
        float angle = 0.0f;

        // Piecewise linear in the ratio of dx and |dy|, exact at multiples of 45 degrees: dx 1, dy
        // 0 gives 0; dx 0, dy 1 gives PI/2; dx -1, dy 0 gives PI.
        if (dx >= 0)
        {
            angle = PIOver4 - PIOver4*((dx-absoluteY)/(dx+absoluteY));
        }
        else
        {
            angle = PIx3Over4 - PIOver4*((dx+absoluteY)/(absoluteY-dx));
        }
        // Negative dy mirrors the angle, then the shift below gives: dx 1, dy 0 yields 90; dx 0,
        // dy 1 yields 180; dx -1, dy 0 yields -90; dx 0, dy -1 yields 0.
        angle = ((dy < 0) ? -angle : angle) * Mathf.Rad2Deg;
        //correccion pal angulo del sprite
        if (angle > 90)
            angle -= 270;
        else
            angle += 90;
        return angle;
    }

    public static float getDistance(float x1, float y1, float x2, float y2)
    {
        float distX = x1 - x2;
        float distY = y1 - y2;
        return Mathf.Sqrt(distX*distX + distY*distY);
    }

    public static void flashScreen(float durationStart, float durationSolid, float durationEnd)
    {
        // The object is found by name on every call and nothing happens if no active object has
        // that name; flashSuper and flashIntro differ only in the name.
        GameObject obj = GameObject.Find("Flash");
        if (obj != null)
        {
            FlashScript script = obj.GetComponent<FlashScript>();
            script.flashScreen(durationStart, durationSolid, durationEnd);
        }
    }

    public static void flashSuper(float durationStart, float durationSolid, float durationEnd)
    {
        GameObject obj = GameObject.Find("FlashSuper");
        if (obj != null)
        {
            FlashScript script = obj.GetComponent<FlashScript>();
            script.flashScreen(durationStart, durationSolid, durationEnd);
        }
    }


    public static void flashIntro(float durationStart, float durationSolid, float durationEnd)
    {
        GameObject obj = GameObject.Find("FlashIntro");
        if (obj != null)
        {
            FlashScript script = obj.GetComponent<FlashScript>();
            script.flashScreen(durationStart, durationSolid, durationEnd);
        }
    }

    //busco h/ hasta en el ultimo hijo el gameobject
    public static GameObject findChild(GameObject parent, string childName)
    {
        // The result includes parent itself and only active children, so this returns the first match
        // in that order or null.
        Transform[] allChildren = parent.GetComponentsInChildren<Transform>();

        for (int i = 0; i < allChildren.Length; i++)
        {
            if (allChildren[i].name == childName)
            {
                return allChildren[i].gameObject;
            }
        }
        return null;
    }

    //quality settings
    public static bool isQualityHigherThan(EQualitySettings qualityLevel)
    {
        // Each comparison tests the current level index against the mapped index, so higher and
        // lower mean a higher or lower position in QualitySettings.names.
        return QualitySettings.GetQualityLevel() > TUtils.getQualityTranslator()[qualityLevel];
    }
    public static bool isQualityHigherOrSameThan(EQualitySettings qualityLevel)
    {
        return QualitySettings.GetQualityLevel() >= TUtils.getQualityTranslator()[qualityLevel];
    }
    public static bool isQualitySameThan(EQualitySettings qualityLevel)
    {
        return QualitySettings.GetQualityLevel() == TUtils.getQualityTranslator()[qualityLevel];
    }
    public static bool isQualityLowerOrSameThan(EQualitySettings qualityLevel)
    {
        return QualitySettings.GetQualityLevel() <= TUtils.getQualityTranslator()[qualityLevel];
    }
    public static bool isQualityLowerThan(EQualitySettings qualityLevel)
    {
        return QualitySettings.GetQualityLevel() < TUtils.getQualityTranslator()[qualityLevel];
    }

    /// <summary>
    /// busca el array de nombres de graficas/calidades parseadas y si lo encuentra devuelve el indice
    /// </summary>
    /// <param name="name">Nombre de la calidad</param>
    public static int qualitySettingByName(string name)
    {
        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            if (QualitySettings.names[i] == name)
            {
                return i;
            }   
        }
        Debug.Log("Error: Quality Setting not found, setting the minimal setting.");
        return 0;
    }



    /// <summary>
    /// lainfo basica del telefono
    /// </summary>
    public static void printDeviceInfo()
    {
        Debug.Log("---------------------");
        Debug.Log("OS: " + SystemInfo.operatingSystem);
        Debug.Log("CPU: " + SystemInfo.processorType);
        Debug.Log("CPU COUNT: " + SystemInfo.processorCount);
        Debug.Log("RAM: " + SystemInfo.systemMemorySize);
        Debug.Log("GPU: " + SystemInfo.graphicsDeviceName + ", id: " + SystemInfo.graphicsDeviceID);
        Debug.Log("---------------------");
    }


    
    public static void analizeGraphicSettings()
    {
        // SystemInfo.systemMemorySize is reported in megabytes; meeting either the memory or the
        // core test selects FANTASTIC.
        if (SystemInfo.systemMemorySize >= 512 || SystemInfo.processorCount > 1)
        {
                lockedQuality = EQualitySettings.FANTASTIC;
        }
        else
        {
            lockedQuality = EQualitySettings.SIMPLE;
        }
        
    }

    public static void setGraphicSettings()
    {
        // Only SIMPLE selects the lowest level; any other locked value, FANTASTIC included,
        // selects BEAUTIFUL.
        if (lockedQuality == EQualitySettings.SIMPLE)
        {
            QualitySettings.SetQualityLevel(TUtils.getQualityTranslator()[EQualitySettings.FASTEST]);
        }
        else
        {
            QualitySettings.SetQualityLevel(TUtils.getQualityTranslator()[EQualitySettings.BEAUTIFUL]);
        }
        Debug.Log("Q;QQQQQQQQQ: " + QualitySettings.GetQualityLevel());
    }

    public static void rotateQualitySettings()
    {
        // At or above the cap the level wraps to FASTEST, otherwise it rises one index, so
        // repeated calls cycle through every index from FASTEST's up to the cap's and then start
        // over.
        if (isQualityHigherOrSameThan(lockedQuality))
        {
            QualitySettings.SetQualityLevel(TUtils.getQualityTranslator()[EQualitySettings.FASTEST]);
        }
        else
        {
            QualitySettings.IncreaseLevel();
        }

        // If the new level matches none of the mapped indices the previous target frame rate
        // stays; when names are missing several values share index 0 and the first matching branch
        // wins.
        if (TUtils.isQualitySameThan(EQualitySettings.FASTEST))
        {
            Application.targetFrameRate = 24;
        }
        else if (TUtils.isQualitySameThan(EQualitySettings.FAST) ||
                    TUtils.isQualitySameThan(EQualitySettings.SIMPLE) ||
                    TUtils.isQualitySameThan(EQualitySettings.GOOD))
        {
            Application.targetFrameRate = 30;
        }
        else if (TUtils.isQualitySameThan(EQualitySettings.BEAUTIFUL) ||
                    TUtils.isQualitySameThan(EQualitySettings.FANTASTIC))
        {
            Application.targetFrameRate = 60;
        }
        Debug.Log("Target fps: " + Application.targetFrameRate);
    }
}
