/*
 * Holds, in a single constant, the lobby answer that the tests feed to the game server: one JSON
 * object whose top-level keys are the sections listed in the summary below. Its ids are kept
 * matched across sections. The user's FUC 101 is membership 101, and DUI's item 14 and product
 * 51's IID are the tong jar item 14. DUO's OPI 11 is product 11, each DUB BBI is a DGB bonus, and
 * DLA's JAI is the user's FAI 5001. The DUM senders are the DUF buddy 5002, and DTU's TBC and TBG
 * are product 41.
 */
namespace Tests
{
    /// <summary>
    /// The lobby data the game server answers to GLD (`server GLD {the JSON on one line}`). Game data: DSD server date;
    /// DGL levels 1-6; DGI items (chips 1-3, tongjar, battlegame, friendsgame); DGP products (PPC 2 gold bought in the
    /// store, 1 chips for gold, 3 VIP, 4 league buy-in and tong jar); DGB bonuses (5 daily, 6 referral, 11 free chips,
    /// 12 mega, 19 chest); DGA; DGM memberships (101 member, 201 bronze VIP); DPR prizes (1 chips, 2 gold); DTU a running
    /// league (buy-in 41); DGJ jackpots; DLA a Lucky Aces winner; DGT; DLB leaderboards. User data: DUP guest 5001
    /// "Juan", level 5, 50,000 chips, 500 gold, member 101, tong jar 3,000; DUI; DUO order 71; DUB daily ready, free
    /// chips in 1 minute, mega 1 of 4, chest ready (x4); DUA; DUN level up, order complete, VIP upgrade, promo code,
    /// refund, jackpot winner, biggest pot, gift card; DUM a mail and a gift from buddy 5002 "Pedro" (DUF); DUQ; DUG a
    /// saved basic game; DUV.
    /// </summary>
    public static class LobbyData
    {
        /// <summary>
        /// A raw string literal: quotes need no escaping, and the indentation before the closing
        /// delimiter is stripped from every line, so no content line may be indented less.
        /// Timestamps use the yyyy-MM-dd HH:mm:ss form, and every DUB BSV equals DSD. Relative to
        /// DSD, the daily bonus is due twelve hours earlier, free chips one minute later, the mega
        /// bonus sixty hours later and the chest one hour earlier. In DUN, the NRI values 71, 201
        /// and 61 match order 71, membership 201 and the DLA winner entry 61.
        /// </summary>
        public const string Json = """
        {
          "DSD": "2025-06-01 12:00:00",
          "DGL": [
            { "LLI": 1, "LLE": 0, "LBU": 0, "LBC": 0, "LLN": "Rookie" },
            { "LLI": 2, "LLE": 100, "LBU": 1000, "LBC": 0, "LLN": "Amateur" },
            { "LLI": 3, "LLE": 300, "LBU": 2000, "LBC": 0, "LLN": "Player" },
            { "LLI": 4, "LLE": 600, "LBU": 3000, "LBC": 0, "LLN": "Pro" },
            { "LLI": 5, "LLE": 1000, "LBU": 5000, "LBC": 0, "LLN": "Master" },
            { "LLI": 6, "LLE": 2000, "LBU": 8000, "LBC": 0, "LLN": "Legend" }
          ],
          "DGI": [
            { "IID": 1, "IIC": 1, "IIG": 1, "IRL": 1, "IUC": 0, "IBE": 0, "IBU": 100, "IBH": 0, "IBO": 0, "IBD": 0, "IPU": 0, "IPC": 0, "IMU": 0, "ICO": "chip100", "IIN": "100", "IDE": "", "IIP": "CHIP100" },
            { "IID": 2, "IIC": 1, "IIG": 1, "IRL": 2, "IUC": 0, "IBE": 0, "IBU": 200, "IBH": 0, "IBO": 0, "IBD": 0, "IPU": 0, "IPC": 0, "IMU": 0, "ICO": "chip200", "IIN": "200", "IDE": "", "IIP": "CHIP200" },
            { "IID": 3, "IIC": 1, "IIG": 2, "IRL": 6, "IUC": 201, "IBE": 0, "IBU": 2000, "IBH": 0, "IBO": 0, "IBD": 0, "IPU": 0, "IPC": 0, "IMU": 0, "ICO": "chip2k", "IIN": "2K", "IDE": "", "IIP": "CHIP2K" },
            { "IID": 14, "IIC": 2, "IIG": 1, "IRL": 5, "IUC": 0, "IBE": 0, "IBU": 0, "IBH": 0, "IBO": 0, "IBD": 0, "IPU": 0, "IPC": 0, "IMU": 0, "ICO": "tongjar", "IIN": "Tong Jar", "IDE": "", "IIP": "TONG_JAR" },
            { "IID": 15, "IIC": 2, "IIG": 1, "IRL": 3, "IUC": 0, "IBE": 0, "IBU": 0, "IBH": 0, "IBO": 0, "IBD": 0, "IPU": 0, "IPC": 0, "IMU": 0, "ICO": "battlegame", "IIN": "Battle Game", "IDE": "", "IIP": "BATTLE_GAME" },
            { "IID": 16, "IIC": 2, "IIG": 1, "IRL": 3, "IUC": 201, "IBE": 0, "IBU": 0, "IBH": 0, "IBO": 0, "IBD": 0, "IPU": 0, "IPC": 0, "IMU": 0, "ICO": "friendsgame", "IIN": "Friends Battle", "IDE": "", "IIP": "FRIENDS_GAME" }
          ],
          "DGP": [
            { "PPI": 11, "PPC": 2, "PSI": 1, "IID": 0, "PMP": 10, "PPV": 100, "PVB": 0, "PPP": 50.0, "PBC": "PHP", "PCO": "gold100", "PPN": "100 Gold", "PPT": "-", "PPD": "100 gold coins", "PTH": "1", "PMO": "" },
            { "PPI": 12, "PPC": 2, "PSI": 1, "IID": 0, "PMP": 50, "PPV": 500, "PVB": 20, "PPP": 250.0, "PBC": "PHP", "PCO": "gold500", "PPN": "500 Gold", "PPT": "PROMO1", "PPD": "500 gold coins", "PTH": "2", "PMO": "Best Value" },
            { "PPI": 21, "PPC": 1, "PSI": 1, "IID": 0, "PMP": 0, "PPV": 10000, "PVB": 0, "PPP": 10.0, "PBC": "GOL", "PCO": "chips10k", "PPN": "10K Chips", "PPT": "-", "PPD": "10,000 chips", "PTH": "1", "PMO": "" },
            { "PPI": 31, "PPC": 3, "PSI": 1, "IID": 0, "PMP": 0, "PPV": 0, "PVB": 0, "PPP": 300.0, "PBC": "GOL", "PCO": "vipclub", "PPN": "VIP Club", "PPT": "-", "PPD": "VIP Club", "PTH": "-", "PMO": "" },
            { "PPI": 32, "PPC": 3, "PSI": 1, "IID": 0, "PMP": 0, "PPV": 7, "PVB": 0, "PPP": 60.0, "PBC": "GOL", "PCO": "vip7days", "PPN": "VIP 7 Days", "PPT": "-", "PPD": "VIP for 7 days", "PTH": "-", "PMO": "" },
            { "PPI": 41, "PPC": 4, "PSI": 1, "IID": 0, "PMP": 0, "PPV": 1, "PVB": 0, "PPP": 50.0, "PBC": "GOL", "PCO": "league1", "PPN": "League Buy-in", "PPT": "-", "PPD": "Summer League buy-in", "PTH": "-", "PMO": "" },
            { "PPI": 51, "PPC": 4, "PSI": 1, "IID": 14, "PMP": 0, "PPV": 1, "PVB": 0, "PPP": 20.0, "PBC": "GOL", "PCO": "tongjar", "PPN": "Tong Jar", "PPT": "-", "PPD": "Break the Tong Jar", "PTH": "-", "PMO": "" }
          ],
          "DGB": [
            { "BBI": 5, "BBU": 1000, "BBC": 0, "BIV": 1, "BIU": 3, "BBN": "Daily Bonus", "BSD": "2025-01-01 00:00:00" },
            { "BBI": 6, "BBU": 100, "BBC": 0, "BIV": 1, "BIU": 3, "BBN": "Referral Bonus", "BSD": "2025-01-01 00:00:00" },
            { "BBI": 11, "BBU": 500, "BBC": 0, "BIV": 1, "BIU": 2, "BBN": "Free Chips", "BSD": "2025-01-01 00:00:00" },
            { "BBI": 12, "BBU": 10000, "BBC": 0, "BIV": 1, "BIU": 3, "BBN": "Mega Bonus", "BSD": "2025-01-01 00:00:00" },
            { "BBI": 19, "BBU": 2000, "BBC": 0, "BIV": 4, "BIU": 2, "BBN": "Mega Chest", "BSD": "2025-01-01 00:00:00" }
          ],
          "DGA": [
            { "AAI": 1, "AAC": 1, "AAG": 1, "AAR": 10, "API": 1, "AAN": "First Wins", "ADE": "Win 10 games" }
          ],
          "DGM": [
            { "MMI": 101, "MMC": 1, "MRP": 0, "MSF": 1.0, "MBF": 1.0, "MDF": 0.0, "MMR": 10, "MMG": 5, "MMJ": 10000, "MGC": 2, "MMN": "Member", "MDE": "Member", "MTH": "VIP_BASIC" },
            { "MMI": 201, "MMC": 2, "MRP": 100, "MSF": 1.5, "MBF": 1.5, "MDF": 0.1, "MMR": 20, "MMG": 10, "MMJ": 50000, "MGC": 3, "MMN": "Bronze VIP", "MDE": "Bronze VIP", "MTH": "VIP_BRONZE" }
          ],
          "DPR": [
            { "PRI": 1, "PRB": 0, "PRU": 5000, "PRC": 0, "PRN": "Promo Chips" },
            { "PRI": 2, "PRB": 0, "PRU": 0, "PRC": 25, "PRN": "Cash Prize" }
          ],
          "DTU": [
            { "TTI": 1, "TBC": 41, "TBG": 41, "TTC": 1000, "TBU": 1, "TCR": 1, "TST": 1, "TTL": "Summer League", "TTH": "", "TPU": "", "TSU": "", "TSD": "2025-05-01 00:00:00", "TED": "2025-07-01 00:00:00", "TTD": "2025-06-01 12:00:00", "TRQ": "0000" }
          ],
          "DGJ": [
            { "JJI": 1, "JJC": "luckyaces", "JJN": "Lucky Aces", "JJT": "", "JJP": 100000 },
            { "JJI": 2, "JJC": "grandtongits", "JJN": "Grand Tongits", "JJT": "", "JJP": 500000 }
          ],
          "DLA": [
            { "JWI": 61, "JAI": "5001", "JJI": 1, "JJP": 100000, "JFI": "", "JWN": "Juan", "JWD": "2025-05-31 20:00:00" }
          ],
          "DGT": [],
          "DLB": {
            "LDT": "2025-06-01", "LCC": "PH", "LCM": 3,
            "LWR": [ { "LRK": 1, "LAI": "5003", "LNA": "Maria", "LAV": "", "LTI": "1", "LDE": "1,000,000" }, { "LRK": 2, "LAI": "5001", "LNA": "Juan", "LAV": "", "LTI": "2", "LDE": "50,000" } ],
            "LCR": [ { "LRK": 1, "LAI": "5001", "LNA": "Juan", "LAV": "", "LTI": "1", "LDE": "50,000" } ],
            "LBR": [ { "LRK": 1, "LAI": "5002", "LNA": "Pedro", "LAV": "", "LTI": "1", "LDE": "70,000" } ],
            "LW1": [], "LW2": [], "LW3": [], "LW4": [], "LW5": [], "LW6": [], "LW7": [],
            "LC1": [], "LC2": [], "LC3": [], "LC4": [], "LC5": [], "LC6": [], "LC7": [],
            "LB1": [], "LB2": [], "LB3": [], "LB4": [], "LB5": [], "LB6": [], "LB7": []
          },
          "DUP": {
            "FAI": "5001", "FUN": "standin-device-0001", "FFN": "Juan", "FLN": "Cruz", "FEM": "", "FGE": "M", "LLT": "GUEST", "FCO": "PH", "FAT": "token-5001",
            "FBD": "1990-01-01 00:00:00", "FPS": "2024-01-01 00:00:00", "FLL": "2025-05-31 00:00:00", "FVE": "1970-01-01 00:00:00",
            "FUC": 101, "FEV": 0, "FUS": 1,
            "SGU": 50000, "SGC": 500, "STK": 0, "SWI": 0, "SEL": 5, "SEV": 1500, "SLB": 0, "SVV": 40, "STJ": 3000,
            "SGP": 20, "SGW": 10, "SBP": 10, "SBW": 5, "SHP": 0, "SHW": 0, "SDP": 0, "SDW": 0, "SCP": 0, "SCW": 0, "SVP": 10, "SVW": 5, "SFP": 0, "SFW": 0, "SKP": 0, "SKW": 0,
            "SSB": 0, "SFI": 3, "STO": 2, "STH": 1, "SKH": 0, "SGS": 0, "SGT": 0, "SLU": 0, "SSW": 3, "SLH": 2, "SPO": 12000, "STR": 0, "SCB": "0200000000000100000000"
          },
          "DUI": [ { "IID": 14, "IQY": 1 } ],
          "DUO": [
            { "OUI": 71, "OPI": 11, "OOD": "2025-06-01 11:00:00", "ODD": "1970-01-01 00:00:00", "ORD": "1970-01-01 00:00:00", "OPD": "2025-06-01 11:01:00", "OEI": "GPA.1", "OOS": "COMPLETED" }
          ],
          "DUB": [
            { "BUI": 81, "BBD": "2025-06-01 00:00:00", "BSV": "2025-06-01 12:00:00", "BBI": 5, "BBU": 1000, "BBC": 0, "BBS": 1 },
            { "BUI": 82, "BBD": "2025-06-01 12:01:00", "BSV": "2025-06-01 12:00:00", "BBI": 11, "BBU": 500, "BBC": 0, "BBS": 0 },
            { "BUI": 83, "BBD": "2025-06-04 00:00:00", "BSV": "2025-06-01 12:00:00", "BBI": 12, "BBU": 0, "BBC": 0, "BBS": 0 },
            { "BUI": 84, "BBD": "2025-06-01 11:00:00", "BSV": "2025-06-01 12:00:00", "BBI": 19, "BBU": 2000, "BBC": 0, "BBS": 4 }
          ],
          "DUA": [
            { "AUI": 91, "AAI": 1, "AAS": 1, "AAD": "2025-05-01 00:00:00" }
          ],
          "DUN": [
            { "NUI": 101, "NNC": 10, "NGI": 20, "NRI": 5, "NEI": "", "NDE": "", "NND": "2025-06-01 11:00:00" },
            { "NUI": 102, "NNC": 10, "NGI": 26, "NRI": 71, "NEI": "", "NDE": "", "NND": "2025-06-01 11:01:00" },
            { "NUI": 103, "NNC": 10, "NGI": 27, "NRI": 201, "NEI": "", "NDE": "", "NND": "2025-06-01 11:02:00" },
            { "NUI": 104, "NNC": 10, "NGI": 28, "NRI": 1, "NEI": "", "NDE": "", "NND": "2025-06-01 11:03:00" },
            { "NUI": 105, "NNC": 10, "NGI": 35, "NRI": 15, "NEI": "", "NDE": "", "NND": "2025-06-01 11:04:00" },
            { "NUI": 106, "NNC": 10, "NGI": 30, "NRI": 61, "NEI": "", "NDE": "", "NND": "2025-06-01 11:05:00" },
            { "NUI": 107, "NNC": 10, "NGI": 21, "NRI": 0, "NEI": "", "NDE": "", "NND": "2025-06-01 11:06:00" },
            { "NUI": 108, "NNC": 10, "NGI": 29, "NRI": 1, "NEI": "", "NDE": "", "NND": "2025-06-01 11:07:00" }
          ],
          "DUM": [
            { "MUI": 111, "MSI": 5002, "MMT": 1, "MID": 0, "MRI": 0, "MSU": "Hello", "MCO": "Let's play a battle!", "MSD": "2025-06-01 10:00:00" },
            { "MUI": 112, "MSI": 5002, "MMT": 2, "MID": 0, "MRI": 1, "MSU": "Gift", "MCO": "A gift of chips", "MSD": "2025-06-01 10:05:00" }
          ],
          "DUF": [
            { "FAI": 5002, "SEL": 4, "SEV": 700, "FUC": 101, "SGU": 70000, "SGC": 100, "FFN": "Pedro", "FUN": "pedro-device", "FNU": true }
          ],
          "DUQ": [],
          "DUG": [
            { "GMS": "353402160000", "GLU": "2025-05-31 18:00:00", "GTN": "Basic Table", "GI2": "101", "GI3": "102", "GHP": 0, "GKP": 0, "GRP": 2 }
          ],
          "DUV": []
        }
        """;
    }
}
