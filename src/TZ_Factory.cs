/*
 * Offers time-zone shift lookups as blocking static calls over asynchronous services. The static
 * constructor builds the four services once, on first use of the class, from a configuration, SQL
 * storage on the Evolution database and the shared trace logger. Each method wraps its arguments
 * in the services' id types, waits on the returned task and returns its result.
 */
using ZALTEVAN.Core;
using ZALTEVAN.Evolution.TZ.Services;
using ZALTEVAN.Evolution.TZ.Services.Storage;
using ZALTEVAN.Evolution.Types.TZ;
using System;
using System.Collections.Generic;

namespace Zaltevan.Evolution.EvolutionLibrary
{
  public static class TZ_Factory
  {
    static GetTZShift getTZShift;
    static GetTZShiftList getTZShiftList;
    static GetCustomTZShift getCustomTZShift;
    static GetCustomTZShiftList getCustomTZShiftList;

    /// <summary>
    /// If this constructor throws, the type cannot be used: every later call to TZ_Factory throws
    /// TypeInitializationException.
    /// </summary>
    static TZ_Factory()
    {
      TZConfiguration conf = TZConfiguration.Create();
      
      TZSQLStorage storage = new TZSQLStorage(Configuration.EvolutionDbConnectionString, "");
      TZServiceFactory factory = TZServiceFactory.Create(conf, storage, Traces.Logger);

      getTZShift = factory.GetTZShiftService();
      getTZShiftList = factory.GetTZListService();
      getCustomTZShift = factory.GetCustomTZShift();
      getCustomTZShiftList = factory.GetCustomTZShiftList();
    }

    public static TZShift GetTZ(Int64 idTimeZoneShift)
    {
      var id = new TZShift_Id(idTimeZoneShift);

      var task = getTZShift.Apply(id);
      // Wait blocks the calling thread. If the task faults, the service's error is thrown wrapped
      // in an AggregateException.
      task.Wait();
      return task.Result;
    }

    public static TZShift GetTZ(string olsonName)
    {

      var task = getTZShift.Apply(olsonName);
      task.Wait();
      return task.Result;
    }


    public static TZCustomShift GetCustomTZ(string sClass, Int64 idTimeZoneShift)
    {
      var tzClass = new TZCustomZoneNameClass(sClass);
      var id = new TZShift_Id(idTimeZoneShift);

      var task = getCustomTZShift.Apply(tzClass, id);
      task.Wait();
      return task.Result;
    }

    public static TZCustomShift GetCustomTZ(string sClass, string olsonName)
    {
      var tzClass = new TZCustomZoneNameClass(sClass);

      var task = getCustomTZShift.Apply(tzClass, olsonName);
      task.Wait();
      return task.Result;
    }

    public static List<TZShift> GetTzShiftList()
    {
      // The list service takes no input, so an empty Nothing value is passed in; the shifts are in
      // the result's List.
      var task = getTZShiftList.Apply(new Nothing());
      task.Wait();
      return task.Result.List;
    }

    public static List<TZCustomShift> GetCustomTZShiftList(string sClass, Int64 ForceIncludeId)
    {
      var tzClass = new TZCustomZoneNameClass(sClass);
      var id = new TZShift_Id(ForceIncludeId);

      var task = getCustomTZShiftList.Apply(tzClass, id);
      task.Wait();
      return task.Result.List;
    }
  }
}
