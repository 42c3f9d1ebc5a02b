/*
 * Holds a user's profile fields and serializes them to JSON through LightJson. ToJson always
 * writes "uid" and adds the other fields only when they are set: strings when non-null, ints when
 * not -1, and the avatar pair only when the URL is non-null. ToString returns the same JSON.
 */
using System;
using System.Collections.Generic;

namespace RalneVan.Login
{
public class UserProfile : IUserProfile
{
    ///////////////////////////////////////////////////////////
    //                                                       //
    //                      Attributes                       //
    //                                                       //
    ///////////////////////////////////////////////////////////

    private string _id;
    private string _email;
    private string _firstName;
    private string _lastName;
    private string _username;
    private string _gender;
    /// <summary>
    /// ToJson treats -1 as unset for these ints, but they start at 0, so a profile whose ints were
    /// never assigned still writes min_age and the three birthday keys with value 0.
    /// </summary>
    private int _minAge;
    private int _birthdayDay;
    private int _birthdayMonth;
    private int _birthdayYear;
    /// <summary>
    /// These back read-only properties, so only code inside this class can assign them; while
    /// _avatarUrl stays null, the avatar keys are left out.
    /// </summary>
    private string _avatarUrl;
    private DateTime _avatarUpdatedAt;

    ///////////////////////////////////////////////////////////
    //                                                       //
    //                        Getters                        //
    //                                                       //
    ///////////////////////////////////////////////////////////

    public string Id { get { return this._id; } set { this._id = value; } }
    public string Email { get { return this._email; } set { this._email = value; } }
    public string FirstName { get { return this._firstName; } set { this._firstName = value; } }
    public string LastName { get { return this._lastName; } set { this._lastName = value; } }
    public string Username { get { return this._username; } set { this._username = value; } }
    public string Gender { get { return this._gender; } set { this._gender = value; } }
    public int MinAge { get { return this._minAge; } set { this._minAge = value; } }
    public int BirthdayDay { get { return this._birthdayDay; } set { this._birthdayDay = value; } }
    public int BirthdayMonth { get { return this._birthdayMonth; } set { this._birthdayMonth = value; } }
    public int BirthdayYear { get { return this._birthdayYear; } set { this._birthdayYear = value; } }
    public string AvatarUrl { get { return this._avatarUrl; } }
    public DateTime AvatarUpdatedAt { get { return this._avatarUpdatedAt; } }

    ///////////////////////////////////////////////////////////
    //                                                       //
    //                     Public Methods                    //
    //                                                       //
    ///////////////////////////////////////////////////////////

    public override string ToString ()
    {
        return ToJson();
    }

    public string ToJson ()
    {
        // "uid" is always added, so a null Id serializes as "uid":null.
        var dict = new Dictionary<string, object>{{"uid", Id}};
        if (FirstName != null) { dict.Add("first_name", FirstName); }
        if (LastName != null) { dict.Add("last_name", LastName); }
        if (Username != null) { dict.Add("username", Username); }
        if (Email != null) { dict.Add("email", Email); }
        if (Gender != null) { dict.Add("gender", Gender); }
        // For example, MinAge 18 adds "min_age":18, while MinAge -1 leaves the key out.
        if (MinAge != -1) { dict.Add("min_age", MinAge); }
        if (BirthdayDay != -1) { dict.Add("birthday_day", BirthdayDay); }
        if (BirthdayMonth != -1) { dict.Add("birthday_month", BirthdayMonth); }
        if (BirthdayYear != -1) { dict.Add("birthday_year", BirthdayYear); }
        if (AvatarUrl != null) {
          dict.Add("avatar_url", AvatarUrl);
          // This value goes through LightJson's DateTime branch, so it is emitted as quoted,
          // culture-dependent ToString text.
          dict.Add("avatar_updated_at", AvatarUpdatedAt);
        }
        // dict is never null here, so LightJson returns an object string and never null.
        return Events.LightJson.ToJson(dict);
    }
}
}
