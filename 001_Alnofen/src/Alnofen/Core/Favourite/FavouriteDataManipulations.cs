/*
 * Builds a fixed, ordered catalogue of themed hymn groups as FaveGroup objects by expanding short
 * text descriptions into Hymn objects. GetSystemGroups writes each group's contents as strings.
 * ExtractSongs sends each entry containing a hyphen to GetHymns as a span and each other entry to
 * GetHymn as a single identifier, and both helpers resolve hymns through DataProxy. Lookup
 * failures are mostly logged and absorbed, so a bad entry shrinks a group or puts in a substitute
 * instead of stopping the build. The result lives in one static list that each call clears and
 * refills.
 */
using Alnofen.Core.LocalData;
using Alnofen.Helper;
using Alnofen.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnofen.Core.Favourite
{
    //This class has nothing to do with user's navigation
    public static class SystemFavourites
    {
        /// <summary>
        /// Every call to GetSystemGroups clears, refills and returns this one instance. A list a
        /// caller kept from an earlier call is therefore emptied and rebuilt in place on the next
        /// call rather than replaced.
        /// </summary>
        static List<FaveGroup> Systemgroups = new List<FaveGroup>();
        /// <summary>
        /// Expands a span such as "20-26" into hymns, following DataProxy's list order. It starts
        /// at the entry whose Identifier equals the start and runs up to and including the entry
        /// whose Identifier equals the end. Only the first two hyphen-separated parts are read. A
        /// start that is not found gives an empty list.
        /// </summary>
        static List<Hymn> GetHymns(string _span)
        {
            List<Hymn> h = new List<Hymn>();
            try
            {
                // "224-237a" splits into "224" and "237a". A string with no hyphen leaves a single
                // element, so parted[1] throws and the catch below returns the empty list.
                string[] parted = _span.Split('-');
                // Both ends pass through word(...).getWord() before comparison, while GetHymn
                // hands its single identifiers to DataProxy unchanged.
                string startid = new word(parted[0]).getWord();
                string lastid = new word(parted[1]).getWord();
                // The full list is fetched once per span, so a description with two spans, such as
                // "161-174" and "176-178", fetches it twice.
                List<Hymn> all_hymns = DataProxy.GetHymnList();
                // FindIndex returns -1 when no Identifier matches, which skips the loop and leaves
                // h empty.
                int starting_index = all_hymns.FindIndex(x => x.Identifier == startid);
                if (starting_index != -1)
                {
                    // The do-while adds the current entry before testing it, so a span whose start
                    // and end name the same identifier yields exactly one hymn.
                    do
                    {
                        h.Add(all_hymns[starting_index]);
                        // Matching uses exact string equality on Identifier, not numbers, so the
                        // walk follows list order. For "1-19", if the list holds 1 to 19
                        // consecutively, nineteen hymns are added and the loop breaks on 19.
                        if (all_hymns[starting_index].Identifier == lastid)
                        {
                            break;
                        }
                        else
                        {
                            // Stepping past the last index ends the loop through the while
                            // condition. An end identifier that appears only earlier in the list,
                            // or not at all, therefore yields everything from the start to the
                            // last hymn.
                            starting_index++;
                        }
                    } while (starting_index < all_hymns.Count);
                }
                return h;
            }
            catch(Exception e)
            {
                // Any exception, such as a missing second part or a failure inside DataProxy, is
                // logged here. The hymns gathered before it are still returned below.
                Debug.Print("Something is not right with extracting from spane");
                Debug.Print(e.Message);
            }
            return h;
        }
        /// <summary>
        /// Looks up one hymn by its identifier string, such as "282a". If that lookup throws, the
        /// error is logged and hymn number 1 is returned in its place, so a bad identifier puts a
        /// substitute into the group rather than leaving a gap. The fallback call sits outside any
        /// try, so an exception from it reaches the caller.
        /// </summary>
        static Hymn GetHymn(string _number)
        {
            try
            {
                return DataProxy.GetHymnWithIdentifier(_number);
            }
            catch(Exception e)
            {
                Alnofen.Helper.Debug.Print(e.Message);
                return DataProxy.GetHymnWithNumber(1);
            }
        }
        /// <summary>
        /// Turns a group description into hymns in the order its entries are written; a span
        /// inserts its hymns, in list order, at its own position. Nothing is sorted or
        /// deduplicated, and an empty description gives an empty list.
        /// </summary>
        static List<Hymn> ExtractSongs(List<string> description)
        {
            List<Hymn> hymns = new List<Hymn>();
            foreach(string _string in description)
            {
                // Any hyphen marks a span, so an identifier that itself contained a hyphen would
                // be split as a range. In the descriptions below, hyphens appear only as span
                // separators.
                if (_string.Contains("-"))
                {
                    hymns.AddRange(GetHymns(_string));
                }
                else
                {
                    // Each single entry adds one element when GetHymn returns: either the found
                    // hymn or the number-1 substitute.
                    hymns.Add(GetHymn(_string));
                }
            }
            return hymns;
        }
        /// <summary>
        /// Rebuilds all 60 system groups on every call, re-running every DataProxy lookup, then
        /// returns the shared Systemgroups list. Every group sets HasSubGroup to true and Type to
        /// "System group". Several groups share one GroupName and differ only by SubGroupName.
        /// </summary>
        public static List<FaveGroup> GetSystemGroups()
        {
            // Clearing first stops repeated calls from appending a second copy of every group to
            // the static list.
            Systemgroups.Clear();
            // The single span "1-19" yields 19 hymns when DataProxy's list holds identifiers 1 to
            // 19 consecutively, and a different count if that order differs.
            FaveGroup modimo_ntate = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() { "1-19" }),
                GroupName = "Modimo, Ntate",
                HasSubGroup = true,
                SubGroupName = "Hlolo, Popo",
                Type = "System group"
            };
            // Five single lookups give five hymns. "17" also lies in the 1-19 span above, so that
            // hymn appears in both sub-groups, since groups are never deduplicated against each
            // other.
            FaveGroup modimo_ntate2 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {"17", "146", "319", "353", "355" }),
                GroupName = "Modimo, Ntate",
                HasSubGroup = true,
                SubGroupName = "Paballo ea Modimo",
                Type = "System group"
            };
            // Eight single identifiers, each resolved through GetHymn, give eight entries even if
            // some lookups fall back to hymn number 1.
            FaveGroup modimo_ntate3 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "241",
                    "263",
                    "301",
                    "336",
                    "342",
                    "345",
                    "366",
                    "435"
                }),
                GroupName = "Modimo, Ntate",
                HasSubGroup = true,
                SubGroupName = "Lerato le mohau oa modimo",
                Type = "System group"
            };
            // One span plus two singles: "20-26" contributes seven hymns under consecutive
            // ordering, then 283 and 430 follow, nine in all. 430 reappears in a Borapeli
            // sub-group.
            FaveGroup jesu_kreste1 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "20-26",
                    "283",
                    "430"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Tsoalo",
                Type = "System group"
            };
            // "27-32" gives six hymns ahead of four singles, ten in total. 32 is listed again in a
            // later sub-group, and 114 also falls inside the 107-117 span.
            FaveGroup jesu_kreste2 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "27-32",
                    "114",
                    "348",
                    "356",
                    "359"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Ho shoa",
                Type = "System group"
            };
            // "33-37" then "424" gives 5 + 1 = 6 hymns.
            FaveGroup jesu_kreste3 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "33-37",
                    "424"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Tsoho",
                Type = "System group"
            };
            // The span 38-51 gives 14 hymns under consecutive ordering. Identifiers 42 through 51
            // each appear again in the Jesu Kreste sub-groups below, because ExtractSongs treats
            // every description independently.
            FaveGroup jesu_kreste4 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "38-51"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Nyolohelo lehodimong",
                Type = "System group"
            };
            // Two singles taken in their written order, both already inside the 38-51 span above.
            FaveGroup jesu_kreste5 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "42",
                    "43"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Thapello ea Jesu",
                Type = "System group"
            };
            // Four single lookups. A lookup that throws is replaced by hymn number 1 rather than
            // dropped, so the count stays four.
            FaveGroup jesu_kreste6 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "276",
                    "426",
                    "433",
                    "437"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Borena",
                Type = "System group"
            };
            // Seven entries. 44, 47 and 48 fall inside the 38-51 span; the rest appear only as
            // singles here.
            FaveGroup jesu_kreste7 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "44",
                    "47",
                    "48",
                    "271",
                    "290",
                    "320",
                    "321"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Ho khutla ha Jesu",
                Type = "System group"
            };
            // Three hymns, with 45 and 46 again inside the range covered by the 38-51 span.
            FaveGroup jesu_kreste8 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "45",
                    "46",
                    "420"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Kahlolo",
                Type = "System group"
            };
            // Nine singles. 32 and 51 are also the end identifiers of the spans 27-32 and 38-51,
            // and 267 is listed again in a Borapeli sub-group.
            FaveGroup jesu_kreste9 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "32",
                    "51",
                    "243",
                    "267",
                    "275",
                    "339",
                    "341",
                    "360",
                    "372"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Lerato la Jesu",
                Type = "System group"
            };
            // Six single identifiers give six hymns, in the order written rather than sorted by
            // number.
            FaveGroup jesu_kreste10 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "244",
                    "347",
                    "373",
                    "403",
                    "407",
                    "423"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Kaloso le poloko ea Jesu",
                Type = "System group"
            };
            // Eleven singles. 52 is listed here and again at the head of a Borapeli sub-group, so
            // DataProxy is asked for it twice per build.
            FaveGroup jesu_kreste11 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "49",
                    "50",
                    "52",
                    "58",
                    "250",
                    "274",
                    "285",
                    "352",
                    "392",
                    "411",
                    "413"
                }),
                GroupName = "Jesu Kreste",
                HasSubGroup = true,
                SubGroupName = "Thoko tsa Jesu",
                Type = "System group"
            };
            // The span "59-65" alone yields seven hymns under consecutive ordering. GroupName and
            // SubGroupName hold the same text here.
            FaveGroup moea_halalelang1 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "59-65"
                }),
                GroupName = "Moea o Halalelang",
                HasSubGroup = true,
                SubGroupName = "Moea o Halalelang",
                Type = "System group"
            };
            // "66-78" gives 13 hymns and 17 singles follow, 30 in all when the span is
            // consecutive. 78 returns alone in a Borapeli sub-group and 314 in a Tsebeletso one.
            FaveGroup evangeli1 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "66-78",
                    "234",
                    "248",
                    "249",
                    "300",
                    "308",
                    "311",
                    "314",
                    "317",
                    "318",
                    "322",
                    "329",
                    "330",
                    "350",
                    "351",
                    "384",
                    "439",
                    "443"
                }),
                GroupName = "Evangeli",
                HasSubGroup = true,
                SubGroupName = "Pitso ea Evangeli",
                Type = "System group"
            };
            // Nine single lookups. 233 also lies inside the 224-237a span used by a Tsebeletso
            // sub-group.
            FaveGroup evangeli2 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "79",
                    "80",
                    "233",
                    "328",
                    "340",
                    "377",
                    "416",
                    "417",
                    "422"
                }),
                GroupName = "Evangeli",
                HasSubGroup = true,
                SubGroupName = "Tsamaiso ea Evangeli",
                Type = "System group"
            };
            // Eight singles. 367 and 389 are listed again in later sub-groups, each with its own
            // lookup.
            FaveGroup evangeli3 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "272",
                    "302",
                    "316",
                    "335",
                    "367",
                    "368",
                    "371",
                    "389"
                }),
                GroupName = "Evangeli",
                HasSubGroup = true,
                SubGroupName = "Taelo ea ho tsamaisa Evangeli",
                Type = "System group"
            };
            // "82-85" gives four hymns, plus 312 and 362, six in total.
            FaveGroup evangeli5 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "82-85",
                    "312",
                    "362"
                }),
                GroupName = "Evangeli",
                HasSubGroup = true,
                SubGroupName = "Lentsoe la Molimo",
                Type = "System group"
            };
            // A one-entry description still goes through ExtractSongs and gives a one-element
            // list.
            FaveGroup evangeli6 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "284"
                }),
                GroupName = "Evangeli",
                HasSubGroup = true,
                SubGroupName = "Ha ho baloa melao",
                Type = "System group"
            };
            // "86-99" yields 14 hymns and five singles follow, 19 in all under consecutive
            // ordering.
            FaveGroup borapli1 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "86-99",
                    "265",
                    "304",
                    "337",
                    "343",
                    "429"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Bolahlehi",
                Type = "System group"
            };
            // Ten singles and no span, so GetHymnList is never called for this group; each entry
            // costs one identifier lookup.
            FaveGroup borapli2 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "247",
                    "253",
                    "264",
                    "303",
                    "338",
                    "364",
                    "378",
                    "402",
                    "409",
                    "431"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Boipelo, boinyatso",
                Type = "System group"
            };
            // The span 100-106 gives seven hymns, and twelve singles make 19 in all. 103, inside
            // the span, is listed again in a later sub-group.
            FaveGroup borapli3 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "100-106",
                    "246",
                    "254",
                    "262",
                    "268",
                    "270",
                    "293",
                    "305",
                    "326",
                    "333",
                    "358",
                    "404",
                    "408"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Pako, tumelo, tsoarelo",
                Type = "System group"
            };
            // Three singles. 175 sits between the two spans 161-174 and 176-178 used in a Lefu
            // sub-group and is covered by neither.
            FaveGroup borapli5 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "175",
                    "291",
                    "292"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Lipelaelo",
                Type = "System group"
            };
            // A single-entry group needing one lookup.
            FaveGroup borapli6 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "294"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Boitekolo",
                Type = "System group"
            };
            // "107-117" gives eleven hymns, 114 among them, and eight singles follow. 180 also
            // lies in the 179-188 span of a Tsebeletso sub-group.
            FaveGroup borapli7 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "107-117",
                    "180",
                    "309",
                    "323",
                    "334",
                    "381",
                    "393",
                    "412",
                    "421"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Tsepo, thabo, khotso",
                Type = "System group"
            };
            // Entries keep their written order: 52 and 53 come first, then the seven hymns of
            // 118-124, then eleven singles, twenty hymns in all.
            FaveGroup borapli8 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "52",
                    "53",
                    "118-124",
                    "273",
                    "278",
                    "286",
                    "289",
                    "299",
                    "310",
                    "387",
                    "391",
                    "425",
                    "438",
                    "444"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Ntoa ea tumelo le hlolo",
                Type = "System group"
            };
            // Six single identifiers give six hymns.
            FaveGroup borapli9 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "369",
                    "370",
                    "380",
                    "383",
                    "396",
                    "397"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Mamello",
                Type = "System group"
            };
            // Five singles. 114 is a single lookup here and in a Jesu Kreste sub-group, and is
            // also reached through the 107-117 span.
            FaveGroup borapli10 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "114",
                    "245",
                    "414",
                    "415",
                    "419"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Metsamao ea balumeli",
                Type = "System group"
            };
            // Three singles. 267 was already listed in a Jesu Kreste sub-group.
            FaveGroup borapli11 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "267",
                    "374",
                    "434"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Boineelo",
                Type = "System group"
            };
            // Six singles. 430 repeats the last entry of the first Jesu Kreste sub-group.
            FaveGroup borapli12 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "306",
                    "394",
                    "399",
                    "410",
                    "430",
                    "436"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Tiisetso le phetheho",
                Type = "System group"
            };
            // "6" is written before the span, so it comes first even though it also falls in 1-19.
            // The span 125-132 adds eight and seven singles follow, sixteen hymns in all.
            FaveGroup borapli13 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "6",
                    "125-132",
                    "259",
                    "315",
                    "354",
                    "361",
                    "386",
                    "405",
                    "428"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Thapelo le teboho",
                Type = "System group"
            };
            // "133-138" gives six hymns, with 379 and 442 after them, eight in total.
            FaveGroup borapli14 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "133-138",
                    "379",
                    "442"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Kopano le Jesu",
                Type = "System group"
            };
            // Six singles. 389 repeats an Evangeli entry.
            FaveGroup borapli15 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "313",
                    "327",
                    "331",
                    "349",
                    "388",
                    "389"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Ho paka Jesu",
                Type = "System group"
            };
            // Only 78, which is also the end identifier of the 66-78 span.
            FaveGroup borapli16 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "78"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Ho falimeha",
                Type = "System group"
            };
            // Three singles. 103 also lies inside the 100-106 span.
            FaveGroup borapli17 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "103",
                    "139",
                    "140"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Meleko mahlomola",
                Type = "System group"
            };
            // "141-143" yields three hymns and 256 adds a fourth.
            FaveGroup borapli18 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "141-143",
                    "256"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Lerato la boena",
                Type = "System group"
            };
            // Two singles give two hymns.
            FaveGroup borapli19 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "266",
                    "332"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Masoabi a mofokoli oa Mokreste",
                Type = "System group"
            };
            // Five singles. "282" is a different identifier string from the "282a" used in a
            // Tsebeletso sub-group.
            FaveGroup borapli20 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "144",
                    "145",
                    "282",
                    "418",
                    "427"
                }),
                GroupName = "Borapeli",
                HasSubGroup = true,
                SubGroupName = "Masoabi a phutheho",
                Type = "System group"
            };
            // Five hymns from 147-151, then 156, 257 and 376. 156 also starts the span of the
            // next-but-one Lefu sub-group.
            FaveGroup lefu1 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "147-151",
                    "156",
                    "257",
                    "376"
                }),
                GroupName = "Lefu",
                HasSubGroup = true,
                SubGroupName = "Bokhutsoane ba ho phela",
                Type = "System group"
            };
            // The span 152-155 alone gives four hymns under consecutive ordering.
            FaveGroup lefu2 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "152-155"
                }),
                GroupName = "Lefu",
                HasSubGroup = true,
                SubGroupName = "Thoaso ea selemo",
                Type = "System group"
            };
            // The span 156-160 gives five hymns plus two singles. 156 is also listed in the first
            // Lefu sub-group, so that hymn is fetched for both.
            FaveGroup lefu3 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "156-160",
                    "288",
                    "324"
                }),
                GroupName = "Lefu",
                HasSubGroup = true,
                SubGroupName = "Matseliso bakeng sa lefu",
                Type = "System group"
            };
            // Two spans and thirteen singles: 161-174 gives 14 and 176-178 gives 3, so 30 hymns
            // when both spans are consecutive. Each span triggers its own GetHymnList call, and
            // 175 is skipped between them.
            FaveGroup lefu4 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "161-174",
                    "176-178",
                    "251",
                    "252",
                    "255",
                    "307",
                    "325",
                    "344",
                    "357",
                    "363",
                    "375",
                    "382",
                    "400",
                    "406",
                    "440"
                }),
                GroupName = "Lefu",
                HasSubGroup = true,
                SubGroupName = "Tsepo ea leholimo",
                Type = "System group"
            };
            // The span 179-188 gives ten hymns, then four singles written out of numeric order
            // (390 before 386). ExtractSongs keeps them as written.
            FaveGroup tsebeletso1 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "179-188",
                    "365",
                    "390",
                    "386",
                    "398"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Tsatsi la phomolo",
                Type = "System group"
            };
            // The span 189-192 gives four hymns.
            FaveGroup tsebeletso2 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "189-192"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Ho e-s'o rutoe",
                Type = "System group"
            };
            // The span 193-195 gives three hymns.
            FaveGroup tsebeletso3 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "193-195"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Ho se ho rutiloe",
                Type = "System group"
            };
            // Three singles. 314 also appears among the Evangeli singles.
            FaveGroup tsebeletso4 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "196",
                    "197",
                    "314"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Kolobetso ea bana",
                Type = "System group"
            };
            // "198-205" gives eight, and 217 and 261 bring it to ten. 217 also falls within the
            // 206-221 and 215-219 spans below.
            FaveGroup tsebeletso5 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "198-205",
                    "217",
                    "261"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Kolobetso ea batho ba baholo",
                Type = "System group"
            };
            // The span 206-221 yields 16 hymns. Identifiers 212 to 221 are listed again in the
            // four sub-groups that follow.
            FaveGroup tsebeletso6 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "206-221"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Selallo sa Morena",
                Type = "System group"
            };
            // Two singles inside 206-221 plus 277 give three hymns.
            FaveGroup tsebeletso7 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "212",
                    "213",
                    "277"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Lenyalo",
                Type = "System group"
            };
            // 214 also lies within 206-221; 296 and 297 complete three hymns.
            FaveGroup tsebeletso8 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "214",
                    "296",
                    "297"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Khakolo ea ntlo ea thapelo",
                Type = "System group"
            };
            // "215-219" gives five hymns and 401 a sixth.
            FaveGroup tsebeletso9 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "215-219",
                    "401"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Thapelo ea hosasa",
                Type = "System group"
            };
            // "220-223" gives four hymns. "282a" goes to GetHymnWithIdentifier as written, letter
            // suffix included.
            FaveGroup tsebeletso10 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "220-223",
                    "282a"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Thapelo ea ka phirima",
                Type = "System group"
            };
            // The span ends at "237a", so the walk stops at the entry with that identifier after
            // word(...).getWord(). How many hymns it yields depends on where that entry sits in
            // the list; if it is never reached, every hymn from 224 to the end of the list is
            // added. Four singles follow.
            FaveGroup tsebeletso11 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "224-237a",
                    "258",
                    "269",
                    "279",
                    "280"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Tlotliso ea Molimo",
                Type = "System group"
            };
            // Three singles give three hymns.
            FaveGroup tsebeletso12 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "238",
                    "240",
                    "260"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Ho qhalana le hlohonolofatso",
                Type = "System group"
            };
            // Three singles. 81 falls between the 66-78 and 82-85 spans and is listed only here,
            // while 367 repeats an Evangeli entry.
            FaveGroup tsebeletso13 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "81",
                    "367",
                    "385"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Likabelo",
                Type = "System group"
            };
            // A single-entry description gives one hymn.
            FaveGroup tsebeletso14 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "295"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Peo ea moruti",
                Type = "System group"
            };
            // Two singles. 354 is also in the Borapeli sub-group built from 6 and 125-132.
            FaveGroup tsebeletso15 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "287",
                    "354"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Pula",
                Type = "System group"
            };
            // A single entry needing one lookup.
            FaveGroup tsebeletso16 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "298"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Kotulo",
                Type = "System group"
            };
            // Building a FaveGroup does not place it in Systemgroups, so this group, like every
            // other, must be added explicitly below.
            FaveGroup tsebeletso17 = new FaveGroup()
            {
                AssociatedHymns = ExtractSongs(new List<string>() {
                    "432"
                }),
                GroupName = "Tsebeletso ea Molimo",
                HasSubGroup = true,
                SubGroupName = "Mokete oa Nchafatso",
                Type = "System group"
            };
            // These Add calls fix the order callers see. Sub-groups of one GroupName are added
            // next to each other, so each GroupName forms one contiguous run in the list.
            Systemgroups.Add(modimo_ntate);
            Systemgroups.Add(modimo_ntate2);
            Systemgroups.Add(modimo_ntate3);
            Systemgroups.Add(jesu_kreste1);
            Systemgroups.Add(jesu_kreste2);
            Systemgroups.Add(jesu_kreste3);
            Systemgroups.Add(jesu_kreste4);
            Systemgroups.Add(jesu_kreste5);
            Systemgroups.Add(jesu_kreste6);
            Systemgroups.Add(jesu_kreste7);
            Systemgroups.Add(jesu_kreste8);
            Systemgroups.Add(jesu_kreste9);
            Systemgroups.Add(jesu_kreste10);
            Systemgroups.Add(jesu_kreste11);
            Systemgroups.Add(moea_halalelang1);
            Systemgroups.Add(evangeli1);
            Systemgroups.Add(evangeli2);
            Systemgroups.Add(evangeli3);
            Systemgroups.Add(evangeli5);
            Systemgroups.Add(evangeli6);
            Systemgroups.Add(borapli1);
            Systemgroups.Add(borapli2);
            Systemgroups.Add(borapli3);
            Systemgroups.Add(borapli5);
            Systemgroups.Add(borapli6);
            Systemgroups.Add(borapli7);
            Systemgroups.Add(borapli8);
            Systemgroups.Add(borapli9);
            Systemgroups.Add(borapli10);
            Systemgroups.Add(borapli11);
            Systemgroups.Add(borapli12);
            Systemgroups.Add(borapli13);
            Systemgroups.Add(borapli14);
            Systemgroups.Add(borapli15);
            Systemgroups.Add(borapli16);
            Systemgroups.Add(borapli17);
            Systemgroups.Add(borapli18);
            Systemgroups.Add(borapli19);
            Systemgroups.Add(borapli20);
            Systemgroups.Add(lefu1);
            Systemgroups.Add(lefu2);
            Systemgroups.Add(lefu3);
            Systemgroups.Add(lefu4);
            Systemgroups.Add(tsebeletso1);
            Systemgroups.Add(tsebeletso2);
            Systemgroups.Add(tsebeletso3);
            Systemgroups.Add(tsebeletso4);
            Systemgroups.Add(tsebeletso5);
            Systemgroups.Add(tsebeletso6);
            Systemgroups.Add(tsebeletso7);
            Systemgroups.Add(tsebeletso8);
            Systemgroups.Add(tsebeletso9);
            Systemgroups.Add(tsebeletso10);
            Systemgroups.Add(tsebeletso11);
            Systemgroups.Add(tsebeletso12);
            Systemgroups.Add(tsebeletso13);
            Systemgroups.Add(tsebeletso14);
            Systemgroups.Add(tsebeletso15);
            Systemgroups.Add(tsebeletso16);
            Systemgroups.Add(tsebeletso17);
            // Returns the shared static instance rather than a copy, so changes a caller makes to
            // it persist until the next call clears it.
            return Systemgroups;
        }
    }
}
