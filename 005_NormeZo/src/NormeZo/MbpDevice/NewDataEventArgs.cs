/*
 * Carries one sample to NewData handlers: its index, the raw point and the filtered point, with a
 * flag telling whether a filter produced the filtered point.
 */
using System;
using System.Drawing;

namespace NormeZo.MbpDevice
{
  public class NewDataEventArgs:EventArgs
  {
    public int IxData
    {
      get;
      private set;
    }
    public PointF Data
    {
      get;
      private set;
    }

    public PointF FilteredData
    {
      get;
      private set;
    }

    public bool FilteredDataPresent
    {
      get;
      private set;
    }

    /// <summary>
    /// IxData stays 0 with this constructor.
    /// </summary>
    public NewDataEventArgs(PointF data, PointF filteredData, bool filteredDataPresent)
    {
      Data = data;
      FilteredData = filteredData;
      FilteredDataPresent = filteredDataPresent;
    }

    public NewDataEventArgs(int ixData,PointF data, PointF filteredData, bool filteredDataPresent)
    {
      IxData = ixData;
      Data = data;
      FilteredData = filteredData;
      FilteredDataPresent = filteredDataPresent;
    }
  
  }
}
