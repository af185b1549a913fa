// Client script of SyleToMenu. Parser.xsl writes the bar (id CRC) and flat submenu blocks
// (CRC-s_<parent id>) whose items (CRC_<id>) call into dm; the instance object is window[CRC+'L'].
// Concatenated after Common.js in builder mode, so every statement ends with a semicolon.
var dm = {
	all: null,
	// Starts instance crc once its object and markup exist; retries a while, then gives up quietly.
	i: function (crc, n) {
		var o = window[crc + 'L'];
		if (!o || !document.getElementById(crc)) {
			if (n < 50) setTimeout(function () { dm.i(crc, n + 1); }, 100);
			return;
		}
		o.crc = crc;
		o.opn = [];
		o.ld = {};
		o.SelIts = [];
		if (!dm.all) {
			dm.all = {};
			cmn.AddEv(document, 'click', function () { for (var k in dm.all) dm.cls(dm.all[k], 0); });
		}
		dm.all[crc] = o;
		dm.sl(o, cmn.GVs('sit_', crc));
	},
	// The instance of an element of the markup, the item id of CRC_<id>, an element by kind and id.
	o: function (el) {
		var o = window[el.id.split(/[-_]/)[0] + 'L'];
		return o && o.opn ? o : null;
	},
	d: function (el) {
		return el.id.substring(el.id.indexOf('_') + 1);
	},
	E: function (o, k, id) {
		return document.getElementById(o.crc + k + id);
	},
	// The id of the item whose submenu holds el; null on the bar.
	pa: function (o, el) {
		for (var p = el.parentNode; p && p.id != o.crc; p = p.parentNode) {
			if (p.id && p.id.indexOf(o.crc + '-s_') == 0) return p.id.substring(o.crc.length + 3);
		}
		return null;
	},
	// True when the mouse only moves between the children of el.
	inn: function (el, ev) {
		return ev && ev.relatedTarget && el.contains(ev.relatedTarget);
	},
	// Normal, hovered (also while its submenu is open) or selected class of an item, with its images.
	cl: function (o, el, hov) {
		var id = dm.d(el), on = hov || o.opn.indexOf(id) > -1;
		if (el.nc == null) el.nc = el.className;
		if (on) el.className = o.ccp + (o['MIHTD_' + id] || 'ItemHoveredTD');
		else if (o.SelIts.indexOf(id) > -1) el.className = o.ccp + (o['MISTD_' + id] || 'ItemSelectedTD');
		else el.className = o['MITD_' + id] ? o.ccp + o['MITD_' + id] : el.nc;
		dm.rl(o, el, id, on ? 'O' : '');
	},
	// Icon, image and arrow rollover; s is 'O' for the hovered images, '' for the normal ones.
	rl: function (o, el, id, s) {
		var e = dm.E(o, '-i_', id), a = dm.pa(o, el) == null && o.o == 1 ? (o.edv ? 'arrU' : 'arrD') : 'arrR';
		if (e && o['i' + id + 'IcO']) e.src = o['i' + id + 'Ic' + s].src;
		e = dm.E(o, '-m_', id);
		if (e && o['m' + id + 'ImO']) e.src = o['m' + id + 'Im' + s].src;
		e = dm.E(o, '-a_', id);
		if (e && o[a + 'O'] && o[a + s]) e.src = o[a + s].src;
	},
	// Shows the HTML h in the instance's tooltip below el, or hides it.
	tt: function (o, el, h) {
		var t = o.tip, r;
		if (!el || !h) {
			if (t) t.style.display = 'none';
			return;
		}
		if (!t) {
			t = o.tip = document.createElement('div');
			t.className = o.ccp + 'ToolTip';
			t.style.position = 'absolute';
			document.body.appendChild(t);
		}
		r = el.getBoundingClientRect();
		t.innerHTML = h;
		t.style.zIndex = o.zi + 100;
		t.style.left = (r.left + window.pageXOffset + 10) + 'px';
		t.style.top = (r.bottom + window.pageYOffset + 2) + 'px';
		t.style.display = 'block';
	},
	// Mouse over and out of an item.
	ov: function (el, ev) {
		var o = dm.o(el), id = dm.d(el);
		if (!o || dm.inn(el, ev)) return;
		clearTimeout(o.tc);
		clearTimeout(o.to);
		o.HovIts = el;
		dm.cl(o, el, true);
		dm.tt(o, el, o['ttt_' + o.crc + '_' + id]);
		if (o.smo == '1' || o.opn.length > 0) {
			o.to = setTimeout(function () { dm.op(o, el); }, dm.pa(o, el) == null && o.o == 1 ? o.ocDth : o.ocDt);
		}
	},
	ou: function (el, ev) {
		var o = dm.o(el);
		if (!o || dm.inn(el, ev)) return;
		clearTimeout(o.to);
		o.HovIts = null;
		dm.cl(o, el, false);
		dm.tt(o, null);
	},
	// Mouse over and out of the bar or a submenu: leaving them closes the submenus (SubMenusClose Auto).
	bo: function (el, ev) {
		var o = dm.o(el);
		if (o) clearTimeout(o.tc);
	},
	bu: function (el, ev) {
		var o = dm.o(el);
		if (!o || dm.inn(el, ev) || o.smc != '1') return;
		clearTimeout(o.tc);
		o.tc = setTimeout(function () { dm.cls(o, 0); }, o.ocDt + 250);
	},
	// Closes the open submenus from position i of the open path on.
	cls: function (o, i) {
		var id, b, el;
		while (o.opn.length > i) {
			id = o.opn.pop();
			b = dm.E(o, '-s_', id);
			if (b) {
				clearInterval(b.fi);
				b.style.display = 'none';
			}
			el = dm.E(o, '_', id);
			if (el) dm.cl(o, el, el == o.HovIts);
		}
	},
	// Opens the submenu of item el (closing those off its path), fetched first with LoadOnDemand.
	op: function (o, el) {
		var id = dm.d(el), pid = dm.pa(o, el), i = pid == null ? 0 : o.opn.indexOf(pid) + 1, b, c, r, p, q, x, y, w, h, f = 0;
		if (o.opn[i] == id) {
			dm.cls(o, i + 1);
			return;
		}
		dm.cls(o, i);
		if (!el.getAttribute('data-s')) return;
		b = dm.E(o, '-s_', id);
		if (!b) {
			if (o.lod) dm.ld(o, el, id);
			return;
		}
		o.opn.push(id);
		dm.cl(o, el, true);
		b.style.display = 'block';
		b.style.zIndex = o.zi;
		c = b.firstChild;
		h = parseInt(o.SMH, 10);
		c.style.height = '';
		c.style.overflowY = '';
		if (h < 10000 && c.offsetHeight > h) {
			c.style.height = h + 'px';
			c.style.overflowY = 'auto';
		}
		if (o.svsp == 'f') c.scrollTop = 0;
		r = el.getBoundingClientRect();
		w = b.offsetWidth;
		h = b.offsetHeight;
		if (pid == null && o.o == 1) {
			x = o.ed == 2 ? r.right - w : r.left;
			y = o.edv ? r.top - h + o.vo : r.bottom - o.vo;
		} else {
			x = o.ed == 2 ? r.left - w + o.ho : r.right - o.ho;
			y = r.top;
		}
		x += window.pageXOffset + (parseInt(el.getAttribute('data-ml'), 10) || 0);
		y += window.pageYOffset + (parseInt(el.getAttribute('data-mt'), 10) || 0);
		p = b.offsetParent;
		if (p && p != document.body) {
			q = p.getBoundingClientRect();
			x -= q.left + window.pageXOffset + p.clientLeft - p.scrollLeft;
			y -= q.top + window.pageYOffset + p.clientTop - p.scrollTop;
		}
		b.style.left = x + 'px';
		b.style.top = y + 'px';
		dm.sh(o, b, w, h);
		if (o.TrEff) {
			clearInterval(b.fi);
			b.style.opacity = 0;
			b.fi = setInterval(function () {
				f += (o.TrSpd + 1) / 25;
				if (f >= 1) {
					f = 1;
					clearInterval(b.fi);
				}
				b.style.opacity = f;
			}, 20);
		}
	},
	// PNG shadows along the outer (border) edges of a submenu (PngShdCnt 2: right, bottom, corner; 3: also left).
	sh: function (o, b, w, h) {
		var n = ['ShdRgt', 'ShdBtm', 'ShdCrn', 'ShdLft'], s = b.shd, i, d, l = b.clientLeft, t = b.clientTop;
		if (o.PngShdCnt < 2) return;
		if (!s) {
			s = b.shd = [];
			for (i = 0; i < o.PngShdCnt + 1; i++) {
				d = document.createElement('div');
				d.className = o.ccp + n[i] + ' ' + o.ccp + 'ShdCmn';
				b.appendChild(d);
				s.push(d);
			}
		}
		s[0].style.cssText = 'left:' + (w - l) + 'px;top:' + (-t) + 'px;height:' + h + 'px;';
		s[1].style.cssText = 'left:' + (-l) + 'px;top:' + (h - t) + 'px;width:' + w + 'px;';
		s[2].style.cssText = 'left:' + (w - l) + 'px;top:' + (h - t) + 'px;';
		if (s[3]) s[3].style.cssText = 'left:' + (-l - s[3].offsetWidth) + 'px;top:' + (-t) + 'px;height:' + h + 'px;';
	},
	// Fetches the submenu of id by the GetSubM callback, showing LoadingText meanwhile.
	ld: function (o, el, id) {
		if (o.ld[id]) return;
		o.ld[id] = 1;
		o.ascmc++;
		dm.tt(o, el, o.ldtx + ' ' + (window.zcc46jhssgd54ffggesh4 || ''));
		cmn.Clb(o, 'GetSubM', '&IID=' + encodeURIComponent(id) + cmn.VsArg('sit_', o.crc), function (r) {
			var i = r.indexOf('%@6%78**3'), d = document.createElement('div'), f = dm.E(o, 'ifc', '');
			o.ascmc--;
			o.ld[id] = 0;
			dm.tt(o, null);
			if (i < 0) {
				if (o.wen == 'true') alert(r);
				return;
			}
			d.innerHTML = r.substring(0, i);
			while (d.firstChild) f.appendChild(d.firstChild);
			dm.sl(o, cmn.GVs('sit_', o.crc));
			if (o.HovIts == el) dm.op(o, el);
		}, id);
	},
	// Selects id (with HighlightPath its parents too) and keeps it in sit_<crc>_vs.
	sl: function (o, id) {
		var old = o.SelIts, i, el, p = id;
		o.SelIts = [];
		while (p) {
			o.SelIts.push(p);
			el = dm.E(o, '_', p);
			p = el && o.hpth == 'true' ? dm.pa(o, el) : null;
		}
		cmn.SVs('sit_', o.crc, id);
		for (i = 0; i < old.length; i++) if ((el = dm.E(o, '_', old[i]))) dm.cl(o, el, el == o.HovIts);
		for (i = 0; i < o.SelIts.length; i++) if ((el = dm.E(o, '_', o.SelIts[i]))) dm.cl(o, el, el == o.HovIts);
	},
	// Item click: with SubMenusOpen OnMouseClick a parent only opens or closes its submenu; otherwise
	// select, client code, then postback or navigation.
	c: function (el, ev) {
		var o = dm.o(el), id = dm.d(el), h = el.getAttribute('data-h'), t = el.getAttribute('data-t');
		if (!o) return;
		if (ev) ev.stopPropagation();
		if (o.smo == '2' && el.getAttribute('data-s')) {
			clearTimeout(o.to);
			if (o.opn.indexOf(id) > -1) dm.cls(o, o.opn.indexOf(id));
			else dm.op(o, el);
			return;
		}
		dm.sl(o, id);
		if (cmn.Run(o, el.getAttribute('data-cl') || o.ClClk, el) === false) return;
		if (o.SbmAtHd) dm.cls(o, 0);
		if (el.getAttribute('data-pb')) __doPostBack(o.uid, id);
		else if (h) {
			if (t) window.open(h, t);
			else window.location.href = h;
		}
	}
};
