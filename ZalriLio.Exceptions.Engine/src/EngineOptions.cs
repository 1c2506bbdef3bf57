/*
 * Keeps the engine's analysis settings in a mutable object that announces changes. Each setter
 * compares with the stored value and raises OptionsChanged only when the value differs, so
 * assigning the current value is silent. CheckSpecificInstances and CheckSpecificParameters keep
 * their stored choice but read as false while UseFastMode is on. Every Clone entry point returns a
 * fresh copy through CloneSettings. CopyValuesFrom and SetValuesFrom overwrite this instance
 * through the setters.
 */
using System;
using System.Runtime.CompilerServices;
using ZalriLio.Exceptions.Engine;

internal sealed class EngineOptions : IOptions, ICloneable, ICopyable<IOptions>
{
    /// <summary>
    /// Starts at 5; the setter accepts -1 and above.
    /// </summary>
    private int maxOverrides = 5;
    private bool checkSpecificInstances = true;
    private bool checkSpecificParameters = true;
    private bool eliminateCodeBranches = true;
    private bool detectNullReferenceExceptions = true;
    private bool detectInvalidCastExceptions = true;
    private bool allowMissingDependencies = false;
    private bool methodErrorsAreNonFatal = false;
    private bool useFastMode = false;
    private bool ignoreChattyClasses = true;
    private NetFrameworkVersion frameworkVersion = NetFrameworkVersion.Net20;
    private bool doNotFollowGenericInterfaces = false;
    private EventHandler optionsChanged;

    /// <summary>
    /// Adding and removing handlers is synchronized on this instance; the setters raise the event
    /// by invoking the field directly.
    /// </summary>
    public event EventHandler OptionsChanged
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { optionsChanged += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { optionsChanged -= value; }
    }

    public int MaxOverrides
    {
        get { return maxOverrides; }
        set
        {
            if (value != maxOverrides)
            {
                // Checked only when the value changes; anything below -1 throws before the field
                // or event is touched, so 5 → -2 leaves 5.
                if (value < -1) throw new ArgumentException(ZalriLio.Exceptions.Strings.ExceptionMessages.aG(), "value");
                maxOverrides = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool CheckSpecificInstances
    {
        get
        {
            // Fast mode masks without erasing: the field stays true, this reads false while fast
            // mode is on, and turning fast mode off brings back true.
            return checkSpecificInstances && !useFastMode;
        }
        set
        {
            if (checkSpecificInstances != value)
            {
                checkSpecificInstances = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool CheckSpecificParameters
    {
        get
        {
            // Same fast-mode masking as CheckSpecificInstances.
            return checkSpecificParameters && !useFastMode;
        }
        set
        {
            if (checkSpecificParameters != value)
            {
                checkSpecificParameters = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool EliminateCodeBranches
    {
        get
        {
            return eliminateCodeBranches;
        }
        set
        {
            if (eliminateCodeBranches != value)
            {
                eliminateCodeBranches = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool DetectNullReferenceExceptions
    {
        get
        {
            return detectNullReferenceExceptions;
        }
        set
        {
            if (detectNullReferenceExceptions != value)
            {
                detectNullReferenceExceptions = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool DetectInvalidCastExceptions
    {
        get
        {
            return detectInvalidCastExceptions;
        }
        set
        {
            if (detectInvalidCastExceptions != value)
            {
                detectInvalidCastExceptions = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool AllowMissingDependencies
    {
        get
        {
            return allowMissingDependencies;
        }
        set
        {
            if (allowMissingDependencies != value)
            {
                allowMissingDependencies = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool MethodErrorsAreNonFatal
    {
        get
        {
            return methodErrorsAreNonFatal;
        }
        set
        {
            if (methodErrorsAreNonFatal != value)
            {
                methodErrorsAreNonFatal = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool UseFastMode
    {
        get
        {
            return this.useFastMode;
        }
        set
        {
            if (value != useFastMode)
            {
                this.useFastMode = value;
                // This one event also stands for the changed results of CheckSpecificInstances and
                // CheckSpecificParameters, which raise nothing themselves.
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool IgnoreChattyClasses
    {
        get
        {
            return ignoreChattyClasses;
        }
        set
        {
            if (value != ignoreChattyClasses)
            {
                ignoreChattyClasses = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public NetFrameworkVersion FrameworkVersion
    {
        get { return frameworkVersion; }
        set
        {
            if (value != frameworkVersion)
            {
                frameworkVersion = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    public bool DoNotFollowGenericInterfaces
    {
        get { return doNotFollowGenericInterfaces; }
        set
        {
            if (value != doNotFollowGenericInterfaces)
            {
                doNotFollowGenericInterfaces = value;
                if (optionsChanged != null) optionsChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The IOptions, ICloneable and ICopyable entry points all return a new instance from
    /// CloneSettings, so they give equal copies.
    /// </summary>
    IOptions IOptions.Clone()
    {
        return CloneSettings();
    }

    /// <summary>
    /// Same as CopyValuesFrom, with the same events.
    /// </summary>
    public void SetValuesFrom(IOptions options)
    {
        CopyValuesFrom(options);
    }

    object ICloneable.Clone()
    {
        return CloneSettings();
    }

    IOptions ICopyable<IOptions>.Clone()
    {
        return CloneSettings();
    }

    /// <summary>
    /// The initializer runs the setters on a new object with no subscribers, so no event fires and
    /// no handlers are copied. The two check flags come from the fields, so a clone of a fast-mode
    /// instance keeps their stored values instead of false.
    /// </summary>
    public EngineOptions CloneSettings()
    {
        return new EngineOptions { MaxOverrides = this.MaxOverrides, CheckSpecificInstances = this.checkSpecificInstances, CheckSpecificParameters = this.checkSpecificParameters, EliminateCodeBranches = this.EliminateCodeBranches, DetectNullReferenceExceptions = this.DetectNullReferenceExceptions, DetectInvalidCastExceptions = this.DetectInvalidCastExceptions, AllowMissingDependencies = this.AllowMissingDependencies, MethodErrorsAreNonFatal = this.MethodErrorsAreNonFatal, FrameworkVersion = this.FrameworkVersion, UseFastMode = this.UseFastMode, IgnoreChattyClasses = this.IgnoreChattyClasses, DoNotFollowGenericInterfaces = this.DoNotFollowGenericInterfaces };
    }

    /// <summary>
    /// Each differing value raises its own OptionsChanged, up to twelve per call. MaxOverrides is
    /// copied first, so a source value below -1 throws before anything changes.
    /// </summary>
    public void CopyValuesFrom(IOptions source)
    {
        this.MaxOverrides = source.MaxOverrides;
        // For another EngineOptions the raw flag is copied so fast mode can't turn it into false;
        // for any other IOptions only the property value is available.
        this.CheckSpecificInstances = source is EngineOptions ? ((EngineOptions)source).checkSpecificInstances : source.CheckSpecificInstances;
        this.CheckSpecificParameters = source is EngineOptions ? ((EngineOptions)source).checkSpecificParameters : source.CheckSpecificParameters;
        this.EliminateCodeBranches = source.EliminateCodeBranches;
        this.DetectNullReferenceExceptions = source.DetectNullReferenceExceptions;
        this.DetectInvalidCastExceptions = source.DetectInvalidCastExceptions;
        this.AllowMissingDependencies = source.AllowMissingDependencies;
        this.MethodErrorsAreNonFatal = source.MethodErrorsAreNonFatal;
        this.FrameworkVersion = source.FrameworkVersion;
        this.UseFastMode = source.UseFastMode;
        this.IgnoreChattyClasses = source.IgnoreChattyClasses;
        this.DoNotFollowGenericInterfaces = source.DoNotFollowGenericInterfaces;
    }
}
