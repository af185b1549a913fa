// SyleTo TreeView client script. The markup comes from Parser.xsl; with C the instance crc the
// element ids are C_tv (root), C_t_<id> (toggle), C_k_<id> (check box), C_i_<id> (icon),
// C_s_<id> (title cell), C_c_<id> (children) and C_p_<id> (separator). The state lives in the
// hidden fields on_ (opened), sb_ (scroll x,y), sn_ (selected) and cn_ (checked, as i<id>).
var tv = {
	// Init: waits for the instance object and the markup, then shows the state of the fields.
	i: function (crc, n) {
		var o = window[crc + 'L'], r = document.getElementById(crc + '_tv'), s;
		if (!o || !r) {
			if (n < 100) setTimeout(function () { tv.i(crc, n + 1); }, 50);
			return;
		}
		tv.O(crc);
		tv.ck(o);
		s = cmn.GVs('sb_', crc).split(',');
		r.scrollLeft = parseInt(s[0], 10) || 0;
		r.scrollTop = parseInt(s[1], 10) || 0;
	},
	// The instance with its tree read from nids: pm[id] is the parent id ('' at the top), ch[id] the children.
	O: function (crc) {
		var o = window[crc + 'L'], re = /<(\/?)i([^<>\/]+)(\/?)>/g, st = [''], m, p;
		if (o.pm) return o;
		o.crc = crc;
		o.pm = {};
		o.ch = { '': [] };
		while ((m = re.exec(o.nids)) != null) {
			if (m[1] == '/') { st.pop(); continue; }
			p = st[st.length - 1];
			o.pm[m[2]] = p;
			o.ch[m[2]] = [];
			o.ch[p].push(m[2]);
			if (m[3] != '/') st.push(m[2]);
		}
		return o;
	},
	// Lists of the state fields: ',a,b,'.
	has: function (l, v) { return l.indexOf(',' + v + ',') > -1; },
	add: function (l, v) { return tv.has(l, v) ? l : l + v + ','; },
	rem: function (l, v) { return l.replace(',' + v + ',', ','); },
	E: function (o, k, id) { return document.getElementById(o.crc + '_' + k + '_' + id); },

	// Toggle click.
	t: function (crc, id) {
		var o = tv.O(crc);
		tv.x(o, id, !tv.has(cmn.GVs('on_', crc), id));
	},
	// Expands or collapses a branch.
	x: function (o, id, open) {
		var c = tv.E(o, 'c', id), s, k;
		if (!c) return;
		if (open && o.esp) {
			s = o.ch[o.pm[id]] || [];
			for (k = 0; k < s.length; k++) {
				if (s[k] != id && tv.has(cmn.GVs('on_', o.crc), s[k])) tv.x(o, s[k], false);
			}
		}
		s = cmn.GVs('on_', o.crc);
		cmn.SVs('on_', o.crc, open ? tv.add(s, id) : tv.rem(s, id));
		tv.img(o, id, open);
		if (open && o.lod == 'true' && c.innerHTML == '') tv.ld(o, id, c);
		else tv.an(c, open, open ? o.drexp : o.drcll);
		cmn.Run(o, open ? o.ClSdOnExp : o.ClSdOnClps, tv.E(o, 's', id));
	},
	// Toggle and icon images of a branch.
	img: function (o, id, open) {
		var t = tv.E(o, 't', id), i = tv.E(o, 'i', id), m = o[(open ? 'icno' : 'icn') + id];
		if (t) t.src = o[(open ? 'Cll' : 'Exp') + t.getAttribute('data-p')].src;
		if (i && m) i.src = m.src;
	},
	// Shows or hides the children over n steps of 10 ms.
	an: function (c, open, n) {
		var h, k = 0;
		if (c.tvTm) clearInterval(c.tvTm);
		c.tvTm = null;
		c.style.display = 'block';
		if (!n) { tv.end(c, open); return; }
		h = c.scrollHeight;
		c.style.overflow = 'hidden';
		c.style.height = (open ? 0 : h) + 'px';
		c.tvTm = setInterval(function () {
			k++;
			c.style.height = Math.round(h * (open ? k : n - k) / n) + 'px';
			if (k >= n) { clearInterval(c.tvTm); c.tvTm = null; tv.end(c, open); }
		}, 10);
	},
	end: function (c, open) {
		c.style.height = '';
		c.style.overflow = '';
		c.style.display = open ? 'block' : 'none';
	},
	// Load on demand: the children come from the GetItems callback, the loader image meanwhile.
	ld: function (o, id, c) {
		var a = '&NID=' + encodeURIComponent(id), f = ['on_', 'sb_', 'sn_', 'cn_'], k;
		for (k = 0; k < f.length; k++) a += cmn.VsArg(f[k], o.crc);
		c.innerHTML = zcc46jhssgd54ffggesh4;
		c.style.display = 'block';
		cmn.Clb(o, 'GetItems', a, function (r) {
			var p = r.indexOf('%@%%7_**'), open = tv.has(cmn.GVs('on_', o.crc), id);
			if (p < 0) {
				c.innerHTML = '';
				if (open) tv.x(o, id, false);
				if (o.wen == 'true') alert(r);
				return;
			}
			c.innerHTML = r.substring(0, p);
			c.style.display = open ? 'block' : 'none';
			tv.ck(o);
		}, null);
	},

	// Item click: selection, click code, AutoExpand/AutoCollapse, then postback or navigation.
	c: function (crc, id) {
		var o = tv.O(crc), e = tv.E(o, 's', id), l = cmn.GVs('sn_', crc).split(','), k, p, h;
		for (k = 0; k < l.length; k++) {
			p = l[k] ? tv.E(o, 's', l[k]) : null;
			if (p) p.className = p.getAttribute('data-cn');
		}
		cmn.SVs('sn_', crc, ',' + id + ',');
		e.className = e.getAttribute('data-cs');
		cmn.Run(o, e.getAttribute('data-clk') || o.ClSdOnClk, e);
		if (tv.E(o, 'c', id)) {
			p = tv.has(cmn.GVs('on_', crc), id);
			if (!p && o.auExp == 'true') tv.x(o, id, true);
			else if (p && o.auClp == 'true') tv.x(o, id, false);
		}
		if (e.getAttribute('data-apb') == 'true') { __doPostBack(o.uid, id); return; }
		h = e.getAttribute('data-href');
		if (h) {
			if (e.getAttribute('data-target')) window.open(h, e.getAttribute('data-target'));
			else location.href = h;
		}
	},
	// Hover class, unless the item is selected.
	h: function (crc, id, on) {
		var e = document.getElementById(crc + '_s_' + id);
		if (!tv.has(cmn.GVs('sn_', crc), id)) e.className = e.getAttribute(on ? 'data-ch' : 'data-cn');
	},
	sc: function (crc) {
		var r = document.getElementById(crc + '_tv');
		cmn.SVs('sb_', crc, r.scrollLeft + ',' + r.scrollTop);
	},

	// Check boxes. As on the server: a check cascades down to every descendant, and a parent
	// counts as checked when one of its children is.
	on: function (l, id) { return tv.has(l, 'i' + id) || tv.has(l, '_i' + id); },
	set: function (o, l, id, on) {
		var c = o.ch[id] || [], k;
		l = tv.rem(tv.rem(l, 'i' + id), '_i' + id);
		if (on) l += 'i' + id + ',';
		for (k = 0; k < c.length; k++) l = tv.set(o, l, c[k], on);
		return l;
	},
	// Checked with every child (separators aside) fully checked; checked otherwise shows semi.
	full: function (o, l, id) {
		var c = o.ch[id] || [], k;
		if (!tv.on(l, id)) return false;
		for (k = 0; k < c.length; k++) {
			if (!tv.E(o, 'p', c[k]) && !tv.full(o, l, c[k])) return false;
		}
		return true;
	},
	k: function (crc, id) {
		var o = tv.O(crc), l = cmn.GVs('cn_', crc), on = !tv.full(o, l, id), p = id, c, k, a;
		l = tv.set(o, l, id, on);
		while ((p = o.pm[p])) {
			c = o.ch[p];
			a = false;
			for (k = 0; k < c.length; k++) if (tv.on(l, c[k])) a = true;
			l = tv.rem(tv.rem(l, 'i' + p), '_i' + p);
			if (a) l += 'i' + p + ',';
		}
		cmn.SVs('cn_', crc, l);
		tv.ck(o);
		cmn.Run(o, on ? o.ClSdOnChk : o.ClSdOnUnck, tv.E(o, 's', id));
	},
	// Check images from cn_.
	ck: function (o) {
		var l = cmn.GVs('cn_', o.crc), id, m;
		if (!o.ChkBx) return;
		for (id in o.pm) {
			m = tv.E(o, 'k', id);
			if (m) m.src = !tv.on(l, id) ? o.ChkBx.src : (tv.full(o, l, id) ? o.ChkBxChk.src : o.ChkBxChkSm.src);
		}
	}
};
