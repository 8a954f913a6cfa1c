// A plain stand-in for the game's server (not the real one). It speaks the client's framing
// (int32 length + BinaryFormatter bytes of com.seltavio.kernel.Message), keeps accounts in
// memory, reads the same tables as the client and applies the same rules to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.seltavio.bus.adventure;
using com.seltavio.bus.call;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;
using com.seltavio.bus.user;
using com.seltavio.json;
using com.seltavio.kernel;

namespace GameServer
{
    /// <summary>One account: the game's own PlayManager holds its state, so the client's item rules apply.</summary>
    public class Account : PlayManager
    {
        public Dictionary<(int, long), Message> replies = new Dictionary<(int, long), Message>();
        public int battleTask;
        public int[] dropItems = new int[0], dropCounts = new int[0];
    }

    public class Server
    {
        public const int WRONG_PASSWORD = 10010, BAD_NAME = 10011, NOT_ENOUGH = 10012, NO_TILI = 10013,
            LOCKED = 10014, AT_MAX = 10015, NO_HERO = 10016, WORN = 10017, NO_BATTLE = 10018,
            TILI_LIMIT = 10003, MONEY_LIMIT = 10005;

        /// <summary>What a new account starts with: item number and count.</summary>
        public static readonly int[][] StartingStock = {
            new[] { 0, 2000 }, new[] { 1, 50000 }, new[] { 201, 30 }, new[] { 203, 10 }, new[] { 204, 20 },
            new[] { 401, 1 }, new[] { 402, 1 }, new[] { 403, 1 }, new[] { 404, 1 },
            new[] { 301, 1 }, new[] { 302, 1 }, new[] { 501, 12 }, new[] { 502, 3 } };

        public readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly TcpListener listener;
        readonly object gate = new object();
        readonly System.Random random = new System.Random();
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        Server(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static Server Start(int port)
        {
            Server s = new Server(port);
            s.listener.Start();
            Thread t = new Thread(s.Accept) { IsBackground = true };
            t.Start();
            return s;
        }

        public void Stop() { listener.Stop(); }

        void Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Thread t = new Thread(() => Serve(c)) { IsBackground = true };
                t.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        byte[] head = Read(stream, 4);
                        int len = BitConverter.ToInt32(head, 0);
                        if (len < 4) return;
                        byte[] frame = new byte[len];
                        Array.Copy(head, frame, 4);
                        Array.Copy(Read(stream, len - 4), 0, frame, 4, len - 4);
                        Message req = Message.byte2Msg(frame);
                        List<Message> outs = new List<Message>();
                        lock (gate) outs.AddRange(Handle(req));
                        foreach (Message m in outs)
                        {
                            byte[] b = Message.msg2Bytes(m);
                            stream.Write(b, 0, b.Length);
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static byte[] Read(Stream s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n;)
            {
                int r = s.Read(b, got, n - got);
                if (r <= 0) throw new IOException("closed");
                got += r;
            }
            return b;
        }

        static T Dao<T>() { return UIManager.findConfigDao<T>(); }

        static Message Reply(Message req, int error, params object[] payload)
        {
            object[] data = new object[6 + payload.Length];
            data[0] = req.MsgId;
            data[1] = DateTime.Now.Ticks;
            data[2] = req.userId;
            data[3] = req.MsgId;
            data[4] = req.TimeTick;
            data[5] = error;
            Array.Copy(payload, 0, data, 6, payload.Length);
            return Message.newMsg(data);
        }

        /// <summary>The replies (and pushes) for one request, in order.</summary>
        public List<Message> Handle(Message req)
        {
            List<Message> outs = new List<Message>();
            Account a;
            accounts.TryGetValue(req.userId ?? "", out a);
            if (req.MsgId == MsgCmd.USER_LOGIN_CMD)
            {
                outs.Add(Login(req, ref a));
                return outs;
            }
            if (a == null)
            {
                outs.Add(Reply(req, WRONG_PASSWORD));
                return outs;
            }
            Message cached;
            // A message re-sent after a reconnect keeps its ticks: it gets the same reply again.
            if (a.replies.TryGetValue((req.MsgId, req.TimeTick), out cached))
            {
                outs.Add(cached);
                return outs;
            }
            Message rep = Dispatch(a, req);
            a.replies[(req.MsgId, req.TimeTick)] = rep;
            outs.Add(rep);
            if (req.MsgId == MsgCmd.START_ADVENTURE_CMD && rep.errorCode == 0)
            {
                outs.Add(Message.newMsg(new object[] { MsgCmd.REFRESH_TILI_CMD, DateTime.Now.Ticks, a.userId, 0, 0L, 0, a.tili, a.tiliTime }));
            }
            return outs;
        }

        Message Login(Message req, ref Account a)
        {
            string password = (string)req.data[6];
            Message rep = Reply(req, a != null && a.password != password ? WRONG_PASSWORD : 0);
            // A re-login after a reconnect is answered with replyId 1, which the client drops.
            if (req.replyId == 1) rep.replyId = 1;
            if (rep.errorCode != 0 || req.replyId == 1) return rep;
            if (a == null)
            {
                a = new Account();
                a.userId = req.userId;
                a.password = password;
                a.regTime = DateTime.Now.Ticks;
                a.tiliTime = a.regTime;
                a.equipInfo = "";
                a.heros = "";
                a.tili = a.getTeamExpConfig().tiliMax;
                foreach (int[] s in StartingStock) a.addItem(s[0], s[1]);
                accounts[a.userId] = a;
            }
            a.lastLoginTime = DateTime.Now.Ticks;
            return Reply(req, 0, a.closeTime, a.equipInfo, a.lastLoginTime, a.moneyBuyCount, a.nickName, a.regTime,
                a.retentionTicks, a.tiliBuyCount, a.tiliTime, a.exp, a.rank, a.tili, a.vip, a.heros);
        }

        Message Dispatch(Account a, Message req)
        {
            switch (req.MsgId)
            {
                case MsgCmd.SET_NAME_CMD:
                    string nick = (string)req.data[6];
                    if (nick == null || nick.Length < 3) return Reply(req, BAD_NAME);
                    a.nickName = nick;
                    return Reply(req, 0);
                case MsgCmd.REFRESH_TILI_CMD:
                    return Reply(req, 0, a.tili, a.tiliTime);
                case MsgCmd.GET_ITEM_LIST_CMD:
                    {
                        if (!a.itemTabel.Contains(ConstManager.DIAMONDS_NO)) a.itemTabel[ConstManager.DIAMONDS_NO] = 0;
                        if (!a.itemTabel.Contains(ConstManager.MONEY_NO)) a.itemTabel[ConstManager.MONEY_NO] = 0;
                        List<int> nos = a.itemTabel.Keys.Cast<int>().OrderBy(n => n).ToList();
                        return Reply(req, 0, nos.ToArray(), nos.Select(n => (int)a.itemTabel[n]).ToArray());
                    }
                case MsgCmd.GET_ADVENTURE_INFOS_CMD:
                    {
                        List<AdventureInfo> advs = a.adventureTabel.Values.Cast<AdventureInfo>().OrderBy(i => i.taskNo).ToList();
                        return Reply(req, 0, advs.Select(i => i.taskNo).ToArray(), advs.Select(i => i.star).ToArray(),
                            advs.Select(i => i.dayCount).ToArray(), advs.Select(i => i.resetCount).ToArray(), advs.Select(i => i.initTime).ToArray());
                    }
                case MsgCmd.GET_HERO_LIST_CMD:
                    {
                        List<HeroInfo> hs = a.heroTabel.Values.Cast<HeroInfo>().OrderBy(h => h.heroNo).ToList();
                        return Reply(req, 0, hs.Select(h => h.heroNo).ToArray(), hs.Select(h => h.heroStar).ToArray(),
                            hs.Select(h => h.heroExp).ToArray(), hs.Select(h => h.skillInfo).ToArray());
                    }
                case MsgCmd.GET_FIRST_CMD:
                    {
                        int first = Dao<HeroConfigDao>().getConfigs()[0].heroNo;
                        if (a.heroTabel.Count == 0) AddHero(a, first);
                        return Reply(req, 0, first);
                    }
                case MsgCmd.BUY_TILI_CMD:
                case MsgCmd.BUY_MONEY_CMD:
                    return Buy(a, req, req.MsgId == MsgCmd.BUY_TILI_CMD);
                case MsgCmd.GET_CALL_INFO_CMD:
                    {
                        int[] nos = { CallInfo.MONEY_ONE_CALL, CallInfo.DIAMONDS_ONE_CALL, CallInfo.MONEY_TEN_CALL, CallInfo.DIAMONDS_TEN_CALL };
                        CallInfo[] cs = nos.Select(n => CallOf(a, n)).ToArray();
                        return Reply(req, 0, nos, cs.Select(c => c.dayCount).ToArray(), cs.Select(c => c.initTime).ToArray(), cs.Select(c => c.lastFreeTime).ToArray());
                    }
                case MsgCmd.CALL_CMD:
                    return Call(a, req);
                case MsgCmd.ADD_HERO_CMD:
                    return SummonFromSouls(a, req);
                case MsgCmd.STAR_UP_CMD:
                    return StarUp(a, req);
                case MsgCmd.SKILL_UP_CMD:
                    return SkillUp(a, req);
                case MsgCmd.USE_ITEM_CMD:
                    return UseItem(a, req);
                case MsgCmd.HECHENG_ITEM_CMD:
                    return Compose(a, req);
                case MsgCmd.SELL_ITEM_CMD:
                    {
                        int itemNo = (int)req.data[6], num = (int)req.data[7];
                        if (num < 1 || a.getItemCount(itemNo) < num) return Reply(req, NOT_ENOUGH);
                        int money = Dao<ItemConfigDao>().findByNo(itemNo).price * num;
                        a.costItem(itemNo, num);
                        a.addItem(ConstManager.MONEY_NO, money);
                        return Reply(req, 0, itemNo, num, money);
                    }
                case MsgCmd.RANK_UP_CMD:
                    return RankUp(a, req);
                case MsgCmd.WEAR_EQUIP_CMD:
                    return Wear(a, req);
                case MsgCmd.START_ADVENTURE_CMD:
                    return StartAdventure(a, req);
                case MsgCmd.END_ADVENTURE_CMD:
                    return EndAdventure(a, req);
            }
            return Reply(req, NO_BATTLE);
        }

        // ---- rules -------------------------------------------------------------------------

        static bool Owns(Account a, string needExtra, int times = 1)
        {
            NeedExtraListJson n = Utils.json2object<NeedExtraListJson>(needExtra);
            return n == null || n.list.All(i => a.getItemCount(i.ItemNo) >= i.ItemCount * times);
        }

        static void Take(Account a, string needExtra)
        {
            NeedExtraListJson n = Utils.json2object<NeedExtraListJson>(needExtra);
            if (n != null) foreach (NeedExtraItemJson i in n.list) a.costItem(i.ItemNo, i.ItemCount);
        }

        /// <summary>As NewHeroPage.addNewHero builds it: the configured star, no exp, the level-1 first skills.</summary>
        static void AddHero(Account a, int heroNo)
        {
            HeroSkillListJson json = new HeroSkillListJson { list = new List<HeroSkillJson>() };
            foreach (HeroSkillConfig s in Dao<HeroSkillConfigDao>().findByHeroNoAndLevel(heroNo, 1))
                json.list.Add(new HeroSkillJson { SkillNo = s.skillNo, Level = s.level });
            a.addHero(heroNo, Dao<HeroConfigDao>().findByNo(heroNo).star, 0L, Utils.object2json(json));
        }

        /// <summary>Grants items as the client's addItem does; heroes as NewHeroPage counts them.</summary>
        static void Grant(Account a, int itemNo, int count)
        {
            a.addItem(itemNo, count);
            foreach (ItemInfo ii in a.heroItems)
            {
                int heroNo = Dao<ItemConfigDao>().findByNo(ii.itemNo).realNo;
                int dups = ii.count;
                if (!a.heroTabel.Contains(heroNo))
                {
                    AddHero(a, heroNo);
                    dups--;
                }
                HeroConfig hc = Dao<HeroConfigDao>().findByNo(heroNo);
                int souls = dups * (Dao<HeroStarConfigDao>().findByNoAndStar(heroNo, hc.star).soulNum / 2);
                if (souls > 0) a.addItem(Dao<ItemConfigDao>().findByRealNo(ConstManager.HERO_SOUL_ITEM_TYPE, heroNo).itemNo, souls);
            }
            a.heroItems.Clear();
        }

        Message Buy(Account a, Message req, bool tili)
        {
            TeamExpConfig team = a.getTeamExpConfig();
            VipConfig vip = a.getVipConfig();
            int count = tili ? a.tiliBuyCount : a.moneyBuyCount;
            int limit = tili ? team.buyTili + vip.buyTili : team.buyMoney + vip.buyMoney;
            if (count > limit) return Reply(req, tili ? TILI_LIMIT : MONEY_LIMIT);
            BuyCountConfig price = Dao<BuyCountConfigDao>().findByCount(count, tili ? ConstManager.TILI_COUNT_NO : ConstManager.MONEY_COUNT_NO);
            if (price == null) return Reply(req, tili ? TILI_LIMIT : MONEY_LIMIT);
            if (a.getItemCount(price.itemNo) < price.needNum) return Reply(req, NOT_ENOUGH);
            a.costItem(price.itemNo, price.needNum);
            if (tili) { a.tili += price.buyNum; a.tiliBuyCount++; }
            else { a.addItem(ConstManager.MONEY_NO, price.buyNum); a.moneyBuyCount++; }
            return Reply(req, 0);
        }

        static CallInfo CallOf(Account a, int callNo)
        {
            CallInfo c = (CallInfo)a.callTabel[callNo];
            if (c == null) a.callTabel[callNo] = c = new CallInfo { callNo = callNo };
            return c;
        }

        /// <summary>Free as CallPage.setFreeTextByArg shows it; otherwise paid.</summary>
        Message Call(Account a, Message req)
        {
            int callNo = (int)req.data[6];
            CallConfig conf = Dao<CallConfigDao>().findByType(callNo);
            if (conf == null) return Reply(req, NO_BATTLE);
            CallInfo c = CallOf(a, callNo);
            long now = DateTime.Now.Ticks;
            int max = conf.freeNum + Dao<CallVipConfigDao>().findByVipAndType(a.vip, callNo).addCount;
            long sinceFree = Utils.subSeconds(now - c.lastFreeTime), sinceInit = Utils.subSeconds(now - c.initTime);
            if (c.dayCount >= max && conf.resetType == 1 && sinceInit >= conf.resetTime) c.dayCount = 0;
            bool free = c.dayCount < max && sinceFree >= conf.coldTime;
            int costNum = free ? 0 : conf.num;
            if (!free && a.getItemCount(conf.itemNo) < costNum) return Reply(req, NOT_ENOUGH);
            a.costItem(conf.itemNo, costNum);
            if (free)
            {
                if (c.dayCount == 0) c.initTime = now;
                c.dayCount++;
                c.lastFreeTime = now;
            }
            List<CallRandomConfig> pool = Dao<CallRandomConfigDao>().findByNo(int.Parse(free ? conf.freeRandomNo : conf.randomNo));
            int[] itemNos = new int[conf.count], itemNums = new int[conf.count];
            for (int i = 0; i < conf.count; i++)
            {
                int roll = random.Next(pool.Sum(p => p.oods));
                CallRandomConfig pick = pool.First(p => (roll -= p.oods) < 0);
                itemNos[i] = pick.itemNo;
                itemNums[i] = pick.num;
                Grant(a, pick.itemNo, pick.num);
            }
            Grant(a, conf.buyItemNo, conf.buyItemNum);
            return Reply(req, 0, callNo, c.lastFreeTime, c.initTime, c.dayCount, conf.itemNo, costNum, itemNos, itemNums);
        }

        Message SummonFromSouls(Account a, Message req)
        {
            int heroNo = (int)req.data[6];
            HeroConfig hc = Dao<HeroConfigDao>().findByNo(heroNo);
            if (hc == null || a.heroTabel.Contains(heroNo)) return Reply(req, NO_HERO);
            int soulItem = Dao<ItemConfigDao>().findByRealNo(ConstManager.HERO_SOUL_ITEM_TYPE, heroNo).itemNo;
            int souls = Dao<HeroStarConfigDao>().findByNoAndStar(heroNo, hc.star).soulNum;
            if (a.getItemCount(soulItem) < souls || !Owns(a, hc.needExtra)) return Reply(req, NOT_ENOUGH);
            Take(a, hc.needExtra);
            a.costItem(soulItem, souls);
            AddHero(a, heroNo);
            return Reply(req, 0, heroNo);
        }

        Message StarUp(Account a, Message req)
        {
            int heroNo = (int)req.data[6];
            HeroInfo hi = (HeroInfo)a.heroTabel[heroNo];
            if (hi == null) return Reply(req, NO_HERO);
            HeroStarConfig next = Dao<HeroStarConfigDao>().findByNoAndStar(heroNo, hi.heroStar + 1);
            if (next == null) return Reply(req, AT_MAX);
            int soulItem = Dao<ItemConfigDao>().findByRealNo(ConstManager.HERO_SOUL_ITEM_TYPE, heroNo).itemNo;
            if (a.getItemCount(soulItem) < next.soulNum || !Owns(a, next.needExtra)) return Reply(req, NOT_ENOUGH);
            Take(a, next.needExtra);
            a.costItem(soulItem, next.soulNum);
            hi.heroStar++;
            return Reply(req, 0, heroNo);
        }

        Message SkillUp(Account a, Message req)
        {
            int heroNo = (int)req.data[6], skillNo = (int)req.data[7];
            HeroInfo hi = (HeroInfo)a.heroTabel[heroNo];
            HeroSkillListJson skills = hi == null ? null : Utils.json2object<HeroSkillListJson>(hi.skillInfo);
            HeroSkillJson skill = skills == null ? null : skills.list.FirstOrDefault(s => s.SkillNo == skillNo);
            if (skill == null) return Reply(req, NO_HERO);
            HeroSkillConfigDao dao = Dao<HeroSkillConfigDao>();
            if (dao.findBySkillNoAndLevel(skillNo, skill.Level + 1) == null) return Reply(req, AT_MAX);
            int cost = dao.findBySkillNoAndLevel(skillNo, skill.Level).money;
            if (a.getItemCount(ConstManager.MONEY_NO) < cost) return Reply(req, NOT_ENOUGH);
            a.costItem(ConstManager.MONEY_NO, cost);
            skill.Level++;
            hi.skillInfo = Utils.object2json(skills);
            return Reply(req, 0, heroNo, skillNo, hi.skillInfo);
        }

        /// <summary>As BagPage.useItemCallBack applies Consume(Item.realNo), count times.</summary>
        Message UseItem(Account a, Message req)
        {
            int itemNo = (int)req.data[6], count = (int)req.data[7], heroNo = (int)req.data[8];
            ItemConfig item = Dao<ItemConfigDao>().findByNo(itemNo);
            if (item == null || count < 1 || a.getItemCount(itemNo) < count) return Reply(req, NOT_ENOUGH);
            ConsumeConfig c = Dao<ConsumeConfigDao>().findByNo(item.realNo);
            if (c == null || (c.eff == ConstManager.CONSUME_EFF_HERO_EXP_ADD && !a.heroTabel.Contains(heroNo))) return Reply(req, NO_HERO);
            a.costItem(itemNo, count);
            for (int i = 0; i < count; i++)
            {
                if (c.eff == ConstManager.CONSUME_EFF_TEAM_EXP_ADD) a.addTeamExp(long.Parse(c.arg));
                if (c.eff == ConstManager.CONSUME_EFF_TILI_ADD) a.tili += int.Parse(c.arg);
                if (c.eff == ConstManager.CONSUME_EFF_ITEM_ADD) foreach (NeedExtraItemJson e in Utils.json2object<NeedExtraListJson>(c.arg).list) Grant(a, e.ItemNo, e.ItemCount);
                if (c.eff == ConstManager.CONSUME_EFF_HERO_EXP_ADD) AddHeroExp(a, int.Parse(c.arg), heroNo);
            }
            return Reply(req, 0, itemNo, count, heroNo);
        }

        /// <summary>PlayManager.addHeroExp's rule: capped at the team level, skills of each level crossed added.</summary>
        static void AddHeroExp(Account a, int exp, int heroNo)
        {
            HeroExpConfigDao dao = Dao<HeroExpConfigDao>();
            HeroInfo hi = (HeroInfo)a.heroTabel[heroNo];
            int teamLevel = a.getTeamExpConfig().level;
            int from = dao.findByExp(heroNo, hi.heroExp).level;
            hi.heroExp += exp;
            HeroExpConfig next = dao.findByExp(heroNo, hi.heroExp);
            if (next.level > teamLevel)
            {
                next = dao.findByLevel(heroNo, teamLevel);
                hi.heroExp = next.expH;
            }
            HeroSkillListJson skills = Utils.json2object<HeroSkillListJson>(hi.skillInfo);
            for (int lv = from + 1; lv <= next.level; lv++)
                foreach (HeroSkillConfig s in Dao<HeroSkillConfigDao>().findByHeroNoAndLevel(heroNo, lv))
                    if (!skills.list.Any(k => k.SkillNo == s.skillNo)) skills.list.Add(new HeroSkillJson { SkillNo = s.skillNo, Level = s.level });
            hi.skillInfo = Utils.object2json(skills);
        }

        Message Compose(Account a, Message req)
        {
            int toItemNo = (int)req.data[6], num = (int)req.data[7];
            FragMentConfig f = Dao<FragMentConfigDao>().findByNo(toItemNo);
            ItemConfig frag = Dao<ItemConfigDao>().findByRealNo(ConstManager.FRAG_ITEM_TYPE, toItemNo);
            if (f == null || frag == null || num < 1) return Reply(req, NOT_ENOUGH);
            int fragNum = f.needNum * num, money = f.needMoney * num;
            if (a.getItemCount(frag.itemNo) < fragNum || a.getItemCount(ConstManager.MONEY_NO) < money || !Owns(a, f.needExtra, num)) return Reply(req, NOT_ENOUGH);
            a.costItem(frag.itemNo, fragNum);
            a.costItem(ConstManager.MONEY_NO, money);
            a.addItem(toItemNo, num);
            return Reply(req, 0, toItemNo, num, frag.itemNo, fragNum, new[] { 1 }, new[] { money });
        }

        Message RankUp(Account a, Message req)
        {
            TeamRankConfigDao dao = Dao<TeamRankConfigDao>();
            if (dao.findByRank(a.rank + 1) == null) return Reply(req, AT_MAX);
            string cost = dao.findByRank(a.rank).extraInfo;
            if (!Owns(a, cost)) return Reply(req, NOT_ENOUGH);
            Take(a, cost);
            a.rank++;
            a.equipInfo = "";
            return Reply(req, 0);
        }

        Message Wear(Account a, Message req)
        {
            int slot = (int)req.data[6];
            TeamRankEquipConfig e = Dao<TeamRankEquipConfigDao>().findByRankAndIndex(a.rank, slot);
            if (e == null) return Reply(req, NOT_ENOUGH);
            ItemConfig item = Dao<ItemConfigDao>().findByRealNo(ConstManager.EQUIP_ITEM_TYPE, e.equipNo);
            EquipInfoJson worn = Utils.json2object<EquipInfoJson>(a.equipInfo) ?? new EquipInfoJson { list = new List<int>() };
            if (worn.list.Contains(slot)) return Reply(req, WORN);
            if (a.getItemCount(item.itemNo) < 1) return Reply(req, NOT_ENOUGH);
            a.costItem(item.itemNo, 1);
            worn.list.Add(slot);
            a.equipInfo = Utils.object2json(worn);
            return Reply(req, 0, item.itemNo);
        }

        /// <summary>PlayManager.checkCanAdv's rule, on this account.</summary>
        static bool CanPlay(Account a, AdventureConfig conf)
        {
            AdventureInfo own = (AdventureInfo)a.adventureTabel[conf.taskNo];
            if (own != null && own.star > 0) return true;
            if (a.getTeamExpConfig().level < conf.level) return false;
            AdventureInfo pre = (AdventureInfo)a.adventureTabel[conf.preTaskNo];
            return conf.preTaskNo == 0 || (pre != null && pre.star > 0);
        }

        Message StartAdventure(Account a, Message req)
        {
            int taskNo = (int)req.data[6];
            int[] heroNos = (int[])req.data[7];
            AdventureConfig conf = Dao<AdventureConfigDao>().findByTaskNo(taskNo);
            if (conf == null || !CanPlay(a, conf) || heroNos.Any(h => !a.heroTabel.Contains(h))) return Reply(req, LOCKED);
            if (a.tili < conf.tili) return Reply(req, NO_TILI);
            a.tili -= conf.tili;
            a.heros = string.Join(",", heroNos);
            a.battleTask = taskNo;
            // Drops are rolled now and placed on the first wave's monsters (0-based place in its list).
            string[] monsters = Dao<AdventureWaveConfigDao>().findByNo(taskNo)[0].monsterList.Split(',');
            List<int> items = new List<int>(), counts = new List<int>(), mons = new List<int>(), waves = new List<int>(), idx = new List<int>();
            foreach (string d in conf.dropList.Split(','))
            {
                int itemNo = int.Parse(d);
                if (itemNo > 1 && random.Next(2) == 0) continue;
                int place = random.Next(monsters.Length);
                items.Add(itemNo);
                counts.Add(itemNo == 1 ? 100 + random.Next(100) : itemNo == 0 ? 5 : 1 + random.Next(2));
                mons.Add(int.Parse(monsters[place]));
                waves.Add(1);
                idx.Add(place);
            }
            a.dropItems = items.ToArray();
            a.dropCounts = counts.ToArray();
            return Reply(req, 0, taskNo, true, a.dropItems, a.dropCounts, mons.ToArray(), waves.ToArray(), idx.ToArray());
        }

        Message EndAdventure(Account a, Message req)
        {
            int taskNo = (int)req.data[6], star = (int)req.data[8];
            bool win = (bool)req.data[7];
            if (a.battleTask != taskNo) return Reply(req, NO_BATTLE);
            a.battleTask = 0;
            int[] items = new int[0], counts = new int[0];
            if (win)
            {
                AdventureInfo info = (AdventureInfo)a.adventureTabel[taskNo] ?? new AdventureInfo { taskNo = taskNo };
                info.star = Math.Max(info.star, star);
                info.dayCount++;
                info.initTime = DateTime.Now.Ticks;
                a.setAdventureData(info);
                items = a.dropItems;
                counts = a.dropCounts;
                for (int i = 0; i < items.Length; i++) Grant(a, items[i], counts[i]);
            }
            return Reply(req, 0, taskNo, false, items, counts, new int[0], new int[0]);
        }
    }
}
