/*
 * Wraps one leaderboard score read from a Java object. The constructor copies value, rank, date
 * and player into the base class once, so later Java-side changes are not seen. The IScore members
 * only forward to those stored values.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Android.Users;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;
using RalneVan.Users;
using UnityEngine;

namespace RalneVan.Android.Leaderboards
{
  internal class Score : ScoreBase, IScore
  {
    public Score ([NotNull] AndroidJavaObject obj, UserProvider userProvider)
      : base (
        obj.Call<float> ("getValue"),
        obj.Call<long> ("getRank"),
        AndroidHelper.ConvertDateTime (obj.Call<AndroidJavaObject> ("getDate")),
        obj.Call<bool> ("hasPlayer") ? userProvider (obj.Call<AndroidJavaObject> ("getPlayer")) : null
        )
    {
    }

    IUser IScore.Player
    {
      get { return Player; }
    }

    float IScore.Value
    {
      get { return Value; }
    }

    long IScore.Rank
    {
      get { return Rank; }
    }

    DateTime IScore.Date
    {
      get { return Date; }
    }
  }
}
