/*
 * Reports calibration progress as the current step and the total step count, both fixed when the
 * object is built.
 */
using System;

namespace NormeZo.MbpDevice
{
  public class CalibratingEventArgs:EventArgs
  {
    public int CurrentStep
    {
      get;
      private set;
    }
    public int NbSteps
    {
      get;
      private set;
    }

    public CalibratingEventArgs(int currentStep, int maxSteps)
    {
      CurrentStep = currentStep;
      NbSteps = maxSteps;
    }
  }
}
