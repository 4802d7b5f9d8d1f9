/*
 * Contract that each ad provider adapter meets for AdManager: initialise once with its settings,
 * then query, cache, show and hide per AdType. AdManager passes null for parameters on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public interface IAdSystem  {
	string service { get; }

	void Init(Hashtable settings);
	void Show(AdType adType, Dictionary<string, object> parameters, Action<string> onComplete);
	bool HasAdInCache(AdType adType, Dictionary<string, object> parameters);
	void CacheAd(AdType adType, Dictionary<string, object> parameters);
	bool Showing(AdType adType);
	void Hide(AdType adType);
}
