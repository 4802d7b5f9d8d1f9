/*
 * Sends a user-profile event to the analytics queue. The three public NewUser overloads differ
 * only in how many optional fields they accept; each pads the rest with null and forwards to
 * CreateNewUser. CreateNewUser maps each supplied value to its server field name through
 * GA_ServerFieldTypes.Fields and skips absent ones. It then queues the table under the GA_User
 * category, or logs a warning and queues nothing if no field was supplied.
 */
using System.Collections;
using System;

public class GA_User
{
   /// <summary>
   /// Unknown adds no gender field; only Male and Female map to the characters 'M' and 'F'.
   /// </summary>
   public enum Gender 
   {
   	Unknown = 0,
   	Male = 1,
   	Female = 2
   };
   
   public GA_User()
   {
   }
   
   /// <summary>
   /// Sends only gender, birth year and friend count, leaving every device and install field null.
   /// </summary>
   public void NewUser (GA_User.Gender gender, int? birth_year, int? friend_count) 
    {
        this.CreateNewUser (gender, birth_year, friend_count, null, null, null, null, null, null, null, null, null, null, null, null, null);
    }
    
    /// <summary>
    /// Information
   ///
   /// ios_id and android_id
   /// Supply one of these
   /// Determines if user already have sent this event
   ///
   /// platform
   ///
   /// device
   /// iphone, ipad ipod, android and desktop
   ///
   /// os
   ///
   /// os version
   ///
   /// sdk
   /// </summary>
   ///
   ///         <param name="ios_id">
   /// A <see cref="System.String"/>
   /// </param>
   ///         <param name="android_id">
   /// A <see cref="System.String"/>
   /// </param>
    public void NewUser (GA_User.Gender gender, int? birth_year, int? friend_count, string ios_id, string android_id, string platform, string device, string os, string osVersion, string sdk)
    {
   	this.CreateNewUser (gender, birth_year, friend_count, ios_id, android_id, platform, device, os, osVersion, sdk, null, null, null, null, null, null);
    }
   
   /// <summary>
   /// Information
   ///
   /// ios_id and android_id
   /// Supply one of these
   /// Determines if user already have sent this event
   ///
   /// platform
   ///
   /// device
   /// iphone, ipad ipod, android and desktop
   ///
   /// os
   ///
   /// os version
   ///
   /// sdk
   ///
   /// install publisher
   ///
   /// install site
   ///
   /// install campaign
   ///
   /// install adgroup
   ///
   /// install ad
   ///
   /// install keyword
   /// </summary>
   ///
   ///         <param name="ios_id">
   /// A <see cref="System.String"/>
   /// </param>
   ///         <param name="android_id">
   /// A <see cref="System.String"/>
   /// </param>
   public void NewUser (GA_User.Gender gender, int? birth_year, int? friend_count, string ios_id, string android_id, string platform, string device, string os, string osVersion, string sdk, string installPublisher, string installSite, string installCampaign, string installAdgroup, string installAd, string installKeyword)
   {
   	// Uses the full overload, which adds install attribution fields to the device fields.
   	this.CreateNewUser (gender, birth_year, friend_count, ios_id, android_id, platform, device, os, osVersion, sdk, installPublisher, installSite, installCampaign, installAdgroup, installAd, installKeyword);
   }
   
   /// <summary>
   /// Nullable&lt;int&gt; here is the same type as the int? parameters of the overloads.
   /// </summary>
   private void CreateNewUser (GA_User.Gender gender, Nullable<int> birth_year, Nullable<int> friend_count, string ios_id, string android_id, string platform, string device, string os, string osVersion, string sdk, string installPublisher, string installSite, string installCampaign, string installAdgroup, string installAd, string installKeyword)
   {
   	Hashtable newValues = new Hashtable ();
   	
   	// The gender value is stored as a char, while every other field is stored as a string.
   	if (gender == GA_User.Gender.Male)
   		newValues.Add (GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Gender], 'M');
   	else if (gender == GA_User.Gender.Female)
   		newValues.Add (GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Gender], 'F');
   	
   	// A birth year of 0 counts as not supplied, so 0 and null both omit the field, while 1990 is
   	// sent as "1990".
   	if (birth_year.HasValue && birth_year.Value != 0)
   		newValues.Add (GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Birth_year], birth_year.ToString());
   	
   	// Unlike birth year, a friend count of 0 is still sent, as "0".
   	if (friend_count.HasValue)
   		newValues.Add (GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Friend_Count], friend_count.ToString());
   		
   	// Each string field is omitted only when null, and is added unchanged otherwise.
   	if (ios_id != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Ios_id], ios_id);
   		
   	if (android_id != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Android_id], android_id);

   	if (platform != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Platform], platform);
   		   		
   	if (device != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Device], device);
   		
   	if (os != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Os], os);
   		   		
   	if (osVersion != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.OsVersion], osVersion);
   		
   	if (sdk != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Sdk], sdk);

   	if (installPublisher != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallPublisher], installPublisher);
   		
   	if (installSite != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallSite], installSite);
   		
   	if (installCampaign != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallCampaign], installCampaign);
   		   		
   	if (installAdgroup != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallAdgroup], installAdgroup);
   		
   	if (installAd != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallAd], installAd);
   		
   	if (installKeyword != null)
   		newValues.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallKeyword], installKeyword);

   // NewUser(Gender.Unknown, null, null) is an example: no gender, no birth year and no friend
   // count leave the table empty, so it stops here.
   if (newValues.Count == 0)
   {
    GA.LogWarning("GA: No data to send with NewUser event; event will not be added to queue");
    return;
   }
   		   		
   	// The table is handed to GA_Queue rather than sent directly from this class.
   	GA_Queue.AddItem (newValues, GA_Submit.CategoryType.GA_User, false);
   }
}
