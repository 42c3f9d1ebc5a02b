/*
 * Holds an account's profile fields for subclasses, with an empty Guid and -1 marking an unset id
 * and unset numbers. UpdateId and Update replace fields in place. ToJSON serializes them, and
 * subclasses can append extra keys before the dictionary closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Impl;
using RalneVan.Users;

namespace RalneVan.Accounts.Impl
{
	internal abstract class AccountBase
	{
		protected AccountBase(IUser user)
		{
			// Guid.Empty marks an id not yet assigned; UpdateId checks for it to choose its log
			// message.
			Id = Guid.Empty;

			MinAge = -1;

			BirthdayDay = -1;
			BirthdayMonth = -1;
			BirthdayYear = -1;

			User = user;
		}

		public Guid Id { get; private set; }
		public string AuthToken { get; private set; }
		public string Email { get; private set; }
		public string FirstName { get; private set; }
		public string LastName { get; private set; }
		public string Gender { get; private set; }

		public int MinAge { get; private set; }

		public int BirthdayDay { get; private set; }
		public int BirthdayMonth { get; private set; }
		public int BirthdayYear { get; private set; }

		public IUser User { get; private set; }

		public void UpdateId(Guid id)
		{
			// Equal ids change and log nothing; a first assignment from Guid.Empty logs "Set", and
			// any later change logs "Change".
			if (Id != id)
			{
				if (Id == Guid.Empty)
				{
					Log.V("Set account id to '" + id + "'");
				}
				else
				{
					Log.V("Change account id from '" + Id + "' to '" + id + "'");
				}

				Id = id;
			}
		}

		/// <summary>
		/// Overwrites every field at once, nulls included; the user check only runs when
		/// ENABLE_ASSERT is defined.
		/// </summary>
		public void Update(string authToken, string email, string firstName, string lastName, string gender, int minAge, int birthdayDay, int birthdayMonth, int birthdayYear, IUser user)
		{
			Assert.Is(user != null, "user is null!");

			AuthToken = authToken;
			Email = email;
			FirstName = firstName;
			LastName = lastName;
			Gender = gender;
			MinAge = minAge;
			BirthdayDay = birthdayDay;
			BirthdayMonth = birthdayMonth;
			BirthdayYear = birthdayYear;
			User = user;
		}

		public override string ToString()
		{
			// Adds the user entry, which the public ToJSON() leaves out.
			return ToJSON(jb => { jb.Value("user", User); });
		}

		public string ToJSON()
		{
			return ToJSON(null);
		}

		protected virtual string ToJSON(Action<JsonBuilder> additional)
		{
			var jb = new JsonBuilder()
				.Dictionary()
				.Value("uid", Id)
				.Value("authentication_token", AuthToken)
				.Value("first_name", FirstName)
				.Value("last_name", LastName)
				.Value("email", Email)
				.Value("gender", Gender)
				.Value("min_age", MinAge)
				.Value("birthday_day", BirthdayDay)
				.Value("birthday_month", BirthdayMonth)
				.Value("birthday_year", BirthdayYear);

			// Runs after the base keys and before EndDictionary, so extra values land inside the
			// same JSON object.
			if (additional != null)
				additional(jb);

			return jb.EndDictionary().ToString();
		}
	}
}
